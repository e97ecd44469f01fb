/*
 * Checks the running AutoCAD version when AutoCAD loads this extension, writes a warning to the
 * command line and throws when the version number is below 18, and otherwise writes a startup
 * message; Terminate does nothing.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

// Always reference Smart ACAD Tools as it includes useful contructors and functions.
using VellaVo.ACADTools;
using Excel = Microsoft.Office.Interop.Excel;
namespace VellaVo.ExcelTools
{
    public class Initialization : IExtensionApplication
    {
        void IExtensionApplication.Initialize()
        {

            double CADversion = SMSetup.AutoCADVersion();
            if (CADversion < 18)
            {
                EditorUtils.Write("\nWarning: Cannot load SmartExcelTools.dll. This version was written for AutoCAD 2010 to 2012. ");
                // Throwing here ends Initialize before the startup message is written.
                throw new System.Exception();
            }
            EditorUtils.Write("\nInitializing - VellaVo.ExcelTools. ");
        }

        void IExtensionApplication.Terminate()
        {
        }
    }
}
