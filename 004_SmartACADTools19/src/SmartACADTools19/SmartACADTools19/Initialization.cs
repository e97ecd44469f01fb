/*
 * Runs when AutoCAD loads the assembly: it prints a start message, applies SMSetup's document
 * setup to the drawing that is current now, and subscribes so the same setup runs whenever another
 * drawing becomes current.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;

namespace VellaVo.ACADTools
{
    public class Initialization : IExtensionApplication
    {
        void IExtensionApplication.Initialize()
        {
            EditorUtils.Write("\nInitializing - VellaVo.ACADTools. ");
            SMSetup.LorreZoSetDocument();
            Application.DocumentManager.DocumentBecameCurrent += new DocumentCollectionEventHandler(SMSetup.LorreZoSetDocumentHandler);
        }

        void IExtensionApplication.Terminate()
        {
        }
    }
}
