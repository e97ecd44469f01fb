/*
 * Two commands read and set the base layer name in the drawing's Civil 3D object layer setting for
 * pipes. SM_LAYPIPEGET prints the current name. SM_LAYPIPESET writes the fixed name "G-PIPE-COOL"
 * with the suffix modifier "-*" and leaves the setting locked.
 */
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

using Autodesk.Civil;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.Settings;

[assembly: CommandClass(typeof(VellaVo.C3DTools.Layers))]
namespace VellaVo.C3DTools
{
    class Layers
    {

        [CommandMethod("SM_LAYPIPEGET")]
        public void smLayPipeGet()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            CivilDocument doc = CivilApplication.ActiveDocument;
            using (Transaction pipeLTrans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                SettingsDrawing drawingSettings = doc.Settings.DrawingSettings;
                // Reads the base layer name from the pipe entry of the drawing-level object layer
                // settings and prints it without changing anything.
                string pipeLayer = drawingSettings.ObjectLayerSettings.GetObjectLayerSetting(SettingsObjectLayerType.Pipe).LayerName.ToString();
                ed.WriteMessage("\nDrawing Settings - Object Layers - Pipe Layer Name : "+pipeLayer);
                pipeLTrans.Commit();
            }
        }

        [CommandMethod("SM_LAYPIPESET")]
        public void smLayPipeSet()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            CivilDocument doc = CivilApplication.ActiveDocument;
            string strlay = "G-PIPE-COOL";
            using (Transaction pipeLTrans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                SettingsDrawing drawingSettings = doc.Settings.DrawingSettings;
                SettingsObjectLayers objPipe = drawingSettings.ObjectLayerSettings;
                // The setting is unlocked before the edits and locked again after them, so it ends
                // locked whatever its state was before.
                objPipe.GetObjectLayerSetting(SettingsObjectLayerType.Pipe).Locked = false;
                // A suffix modifier makes the modifier value be appended to the base layer name.
                objPipe.GetObjectLayerSetting(SettingsObjectLayerType.Pipe).Modifier = ObjectLayerModifierType.Suffix;
                objPipe.GetObjectLayerSetting(SettingsObjectLayerType.Pipe).ModifierValue = "-*";
                objPipe.GetObjectLayerSetting(SettingsObjectLayerType.Pipe).LayerName = strlay;
                objPipe.GetObjectLayerSetting(SettingsObjectLayerType.Pipe).Locked = true;
                ed.WriteMessage("\nDrawing Settings - Object Layers - Pipe Layer Name : " + strlay);
                pipeLTrans.Commit();
            }
        }
    }
}
