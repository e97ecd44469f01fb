/*
 * An AutoCAD extension that, when the host initializes it, checks the host version and whether the
 * Civil 3D base module is loaded. If either check fails, it writes a warning to the active editor
 * and throws. The version is read as one number, the major part plus the minor part in tenths.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace QuabeLio.C3DTools
{
    public class MyPlugin : IExtensionApplication
    {
        public static double AutoCADVersion()
        {
            Version ver = Application.Version;
            // For example, Major 18 and Minor 2 give 18 + 0.2 = 18.2.
            double thisVersion = (double)ver.Major + (double)ver.Minor / 10.0;
            return thisVersion;
        }

        public static bool IsCivil3D()
        {
            bool b_IsC3D = false;
            List<String> asms = GetLoadedAssemblies();

            // Civil 3D counts as present only if the dynamic linker's module list contains the
            // lowercased module name.
            b_IsC3D = SystemObjects.DynamicLinker.GetLoadedModules().Contains("AecBase.dbx".ToLower());

            return b_IsC3D;
        }

        public static List<String> GetLoadedAssemblies()
        {
            Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
            List<string> s = new List<string>();
            foreach (Assembly a in asms)
            {
                string mod_name = a.ManifestModule.Name;
                string full_name = a.FullName;

                if (full_name.Contains("Version="))
                {
                    full_name = full_name.Substring(full_name.IndexOf("Version=") + "Version=".Length);
                    full_name = full_name.Remove(full_name.IndexOf(','));
                }
                else
                    full_name = "";
                // Each entry is the assembly's manifest module file name in upper case, one entry
                // per loaded assembly.
                s.Add(mod_name.ToUpper());
            }

            return s;
        }

        void IExtensionApplication.Initialize()
        {
            // This needs an active document, because its editor receives the warning.
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            double thisVersion = AutoCADVersion();
            bool IsC3D = IsCivil3D();

            // Accepted versions run from 18.0 to 18.2 inclusive, so 18.1 passes and 19.0 fails. It
            // also fails whenever Civil 3D is absent.
            if (!IsC3D || thisVersion < 18 || 18.2 < thisVersion)
            {
                ed.WriteMessage("\nWarning: Cannot load SmartC3DBase.dll. " +
                    "It was written for Civil 3D 2010 - 2012. ");
                // Throwing stops initialization after the warning has been written.
                throw new System.Exception();
            }
        }

        void IExtensionApplication.Terminate()
        {
        }
    }
}
