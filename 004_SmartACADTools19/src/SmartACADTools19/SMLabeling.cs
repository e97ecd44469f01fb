/*
 * Removes the labels that belong to erased objects. Label ids are gathered inside one transaction,
 * and only after it commits is each label unmasked and erased through SMMasking and SMTools, so
 * those calls run outside that transaction.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.Windows;
using System.Windows.Forms;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using acApp = Autodesk.AutoCAD.ApplicationServices.Application;
using VellaVo.ACADTools;
using System.Collections.Generic;

namespace VellaVo.ACADTools
{
    public class SMLabeling
    {
        /// <summary>
        /// Erases the area labels of erased objects: the texts their LorreZo_Area XData names by handle
        /// </summary>
        public static void CrwFtDelLabel(ObjectIdCollection objIds)
        {
            List<ObjectId> labels = new List<ObjectId>();
            using (Transaction tr = AutoCADApplicationManager.StartTransaction())
            {
                foreach (ObjectId objId in objIds)
                {
                    // Erased objects must be openable here, since only erased objects are
                    // consulted.
                    DBObject obj = tr.GetObject(objId, OpenMode.ForRead, true);
                    ResultBuffer rb = obj.IsErased ? SMEED.GetXData(obj, "LorreZo_Area") : null;
                    // Values at positions 1 and 2 of the XData are read as handle strings. A null
                    // buffer, from an object that is not erased or has no such XData, skips the
                    // loop.
                    for (int i = 1; rb != null && i <= 2; i++)
                    {
                        ObjectId lblId = SMTools.HandleToObjectId((string)SMEED.ResultBufferGetValueAt(rb, i));
                        // Handles that give a null id are left out rather than passed to the
                        // unmask and erase calls.
                        if (!lblId.IsNull) labels.Add(lblId);
                    }
                }
                tr.Commit();
            }
            foreach (ObjectId lblId in labels)
            {
                SMMasking.UnMask(lblId);
                SMTools.Erase(lblId);
            }
        }
    }
}
