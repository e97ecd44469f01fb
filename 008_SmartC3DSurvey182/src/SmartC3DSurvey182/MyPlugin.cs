/*
 * Checks the host before the extension loads. Initialize computes the AutoCAD version as the major
 * number plus the minor number over ten and checks that AecBase.dbx is among the loaded modules.
 * It warns and throws unless the version is 18.2 and that module is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace QuabeLio.C3DTools
{
    public class MyPlugin : IExtensionApplication
    {
        public static double AutoCADVersion()
        {
            Version ACADVersion = Application.Version;
            // For Version 18.2, Major 18 and Minor 2 give 18 + 2/10 = 18.2.
            double ACADversionNumber = (double)ACADVersion.Major + (double)ACADVersion.Minor / 10;
            return ACADversionNumber;
        }

        public static bool IsCivil3D()
        {
            bool Civil3DLoaded = false;
            List<string> ModuleList = GetLoadedAssemblies();
            // Specific Civil3D module for 2012
            Civil3DLoaded = SystemObjects.DynamicLinker.GetLoadedModules().Contains("AecBase.dbx".ToLower());
            return Civil3DLoaded;
        }

        /// <summary>
        /// Returns the upper-cased manifest module name of each assembly loaded in the current
        /// AppDomain.
        /// </summary>
        public static List<string> GetLoadedAssemblies()
        {
            System.Reflection.Assembly[] AssemblyArray = System.AppDomain.CurrentDomain.GetAssemblies();
            List<string> LoadedAssemblyList = new List<string>();
            string modName, modVersion;

            foreach (System.Reflection.Assembly a in AssemblyArray)
            {
                modName = a.ManifestModule.Name;
                modVersion = a.FullName;
                if (modVersion.Contains("Version="))
                {
                    modVersion = modVersion.Substring(modVersion.IndexOf("Version=") + "Version=".Length);
                    modVersion = modVersion.Remove(modVersion.IndexOf(','));
                }
                else
                    modVersion = "";
                LoadedAssemblyList.Add(modName.ToUpper());
            }
            return LoadedAssemblyList;

        }

        #region IExtensionApplication Members

        void IExtensionApplication.Initialize()
        {
            Autodesk.AutoCAD.EditorInput.Editor ed = AcadApp.DocumentManager.MdiActiveDocument.Editor;

            double ACADversion = MyPlugin.AutoCADVersion();
            bool Civil3DLoaded = MyPlugin.IsCivil3D();

            // The exception thrown below ends Initialize after the warning, so the initialization
            // fails.
            if (ACADversion == 18.2 && Civil3DLoaded)
            { }
            else
            {
                ed.WriteMessage("\nWarning: Cannot load SmartC3DSUrvey182.dll. It was written for Civil 3D 2012. ");
                throw new System.Exception();
            }

        }

        void IExtensionApplication.Terminate()
        {

        }

        #endregion

    }
}
