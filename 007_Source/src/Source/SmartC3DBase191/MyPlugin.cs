using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

using Autodesk.AutoCAD.Runtime;

namespace QuabeLio.C3DTools
{
    /// <summary>
    /// Loads as an AutoCAD extension application; Initialize rejects any host other than the one
    /// version this assembly is built against.
    /// </summary>
    public class MyPlugin : IExtensionApplication
    {
        /// <summary>
        /// Get the application version.
        /// </summary>
        /// <returns></returns>
        public static double AutoCADVersion()
        {
            System.Version ver = Autodesk.AutoCAD.ApplicationServices.Core.Application.Version;
            // Folds the version into one number, e.g. Major 19 and Minor 1 give 19 + 1/10 = 19.1.
            double dVer = ver.Major + (ver.Minor / 10d);
            return dVer;
        }

        public static bool IsCivil3D()
        {
            bool bResult = false;

            List<string> loaded = GetLoadedAssemblies();

            // Is AecBase.dbx a acad module?
            bResult = Autodesk.AutoCAD.Runtime.SystemObjects.DynamicLinker.GetLoadedModules().Contains("AecBase.dbx".ToLower());

            return bResult;
        }

        /// <summary>
        /// Returns a list of strings that holds the upper case module name of every assembly
        /// loaded into the current application domain.
        /// </summary>
        /// <returns>Returns a list of strings that holds the module names.</returns>
        public static List<string> GetLoadedAssemblies()
        {
            // The names are upper-cased module file names; version text is parsed but never added
            // to the list.
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            var ret = new List<string>();
            foreach (Assembly loadedAssembly in assemblies)
            {
                Assembly Assembly = loadedAssembly;
                string strModuleName = Assembly.ManifestModule.Name.ToUpper();
                string strModuleVersion = Assembly.FullName;

                if (strModuleVersion.Contains("Version="))
                {
                    //Strip out the Module's version number
                    strModuleVersion = strModuleVersion.Substring(strModuleVersion.IndexOf("Version=") + ("Version=").Length);
                    strModuleVersion = strModuleVersion.Remove(strModuleVersion.IndexOf(','));
                }
                else
                {
                    strModuleVersion = "";
                }
                //Add the loaded module to the list of strings
                ret.Add(strModuleName);
            }
            return ret;
        }

        /// <summary>
        /// In order to limit risk of causing errors when running this custom persistent AutoCAD/Civil 3D
        /// module, it's important to do software requirements checks to confirm that the assumptions
        /// about functions shared backed by the core software is consistent with the design.
        /// This checks that the host is Civil 3D of the expected version and refuses to load
        /// (throws) if the version doesn't match the expected value.
        /// </summary>
        void IExtensionApplication.Initialize()
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            double AutoCADver = AutoCADVersion();
            bool IsC3D = IsCivil3D();

            // Only exactly 19.1 passes, and the host must also be Civil 3D.
            if (((AutoCADver < 19.1 || 19.1 < AutoCADver) || IsC3D == false))
            {
      
                ed.WriteMessage("\nWarning: " + "Cannot load SmartC3DBase191.dll. It was written for Civil 3D 2014. ");
                // Throwing from Initialize makes the load fail, so none of the commands in this
                // assembly become available.
                throw new System.Exception();
            }
        }


        void IExtensionApplication.Terminate()
        {

        }
    }
}
