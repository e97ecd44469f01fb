/*
 * Runs when the extension loads: it reads the host version number and refuses to finish loading
 * outside an allowed range. Otherwise it prints a start-up banner to the command line. Terminate
 * does nothing.
 */
using System;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using VellaVo = LorreZo;
using VellaVoDr = VellaVo.ACADTools;

namespace LorreZo.SMPipe2Pline
{
    public class MyPlugin : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {
        void Autodesk.AutoCAD.Runtime.IExtensionApplication.Initialize()
        {
            // Check the AutoCAD version. The product should run with AutoCAD Civil 3D 2013-2016
            double dblAutoCADVer = VellaVoDr.SMSetup.AutoCADVersion();
            // The range is inclusive: 19.0 and 20.1 pass, while 20.2 fails.
            if (!(dblAutoCADVer >= 19.0 && dblAutoCADVer <= 20.1))
            {
                VellaVoDr.EditorUtils.Write("\nWarning: Cannot load SmartPipe2Pline.dll " +
                    "It was written for AutoCAD Civil 3D 2013 to 2016. ");
                // The bare exception ends Initialize right after the warning, so the banner below
                // is never written for a rejected version.
                throw new System.Exception();
            }
            VellaVoDr.EditorUtils.Write("\nInitializing: LorreZo: Pipe to Polyline. ");
            VellaVoDr.EditorUtils.Write("\nCopyright © LorreZo, Inc. 1989-2015");
        }
        void Autodesk.AutoCAD.Runtime.IExtensionApplication.Terminate()
        {
        }
    }
}
