/*
 * Lists, attaches, overlays and manages external references (xrefs) in AutoCAD drawings. The
 * lookup methods scan the working database's block table for definitions marked as coming from an
 * external reference, and return their paths or ObjectIds. The attach and overlay methods create
 * an xref definition and place one block reference per file in the current space. The detach,
 * open, bind, reload and unload methods act on the active document's database, so a caller that
 * mixes them with the lookup methods relies on the working and active databases being the same
 * drawing. The two delegates match the signatures of the single-record and id-collection
 * operations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

using acAppMgd = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using acRunTime = Autodesk.AutoCAD.Runtime;

namespace VellaVo.ACADTools
{
    /// <summary>
    /// Provides Xref file attachment management along wit  callback abilities should this code be re-purposed for opening multiple Xref files for multi-purpose commands processing
    /// in the future
    /// </summary>
    public class SMXref
    {
        #region Callback methods

        public static string xRefPathRoot = "";
        /// <summary>
        /// Has the same shape as detachXref and openXref, which each take one xref block table
        /// record.
        /// </summary>
        public delegate void ProcessSingleXref(BlockTableRecord btr);
        /// <summary>
        /// Has the same shape as bindXrefs, reloadXrefs and unloadXrefs, which each take a
        /// collection of xref definition ids.
        /// </summary>
        public delegate void ProcessMultipleXrefs(ObjectIdCollection xrefIds);
        #endregion

        #region Methods

        /// <summary>
        /// Returns each xref's stored PathName, which may be relative or absolute, in block table
        /// order. A drawing with no xrefs gives an empty list.
        /// </summary>
        public static List<string> GetXrefNames()
        {
            Database db = AutoCADApplicationManager.WorkingDatabase;
            //Determine names of individual Xrefs 
            List<string> xrefNames = new List<string>();
            ObjectIdCollection xrefIds = new ObjectIdCollection();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead, false);

                ObjectIdCollection ids = new ObjectIdCollection();
                foreach (ObjectId id in bt)
                {
                    if (!xrefIds.Contains(id))
                    {
                        BlockTableRecord btr = (BlockTableRecord)tr.GetObject(id, OpenMode.ForRead, false);
                        // Only block definitions created by an xref attach or overlay pass this
                        // test, so ordinary blocks and layouts are skipped.
                        if (btr.IsFromExternalReference == true)
                        {
                            string srcFileName = btr.PathName;
                            xrefNames.Add(srcFileName);
                            xrefIds.Add(id);
                        }
                    }
                }
            }
            return xrefNames;
        }

        /// <summary>
        /// Keeps only the ids whose block table record is an xref definition, preserving input
        /// order. ObjectId.GetObject uses the database's top transaction, so the caller must
        /// already have a transaction open when calling this.
        /// </summary>
        public static ObjectIdCollection filterXrefIds(ObjectIdCollection blockIds)
        {
            ObjectIdCollection xrefIds = new ObjectIdCollection();
            foreach (ObjectId id in blockIds)
            {
                if (xrefIds.Contains(id) == false)
                {
                    BlockTableRecord blockStyleDef = (BlockTableRecord)id.GetObject(OpenMode.ForRead);
                    if (blockStyleDef.IsFromExternalReference == true)
                    {
                        xrefIds.Add(id);
                    }
                }
            }
            return xrefIds;
        }

        /// <summary>
        /// Works like GetXrefNames but collects the definition ids instead of their paths.
        /// </summary>
        public static ObjectIdCollection GetXrefIds()
        {
            Database db = AutoCADApplicationManager.WorkingDatabase;
            //Determine names of individual Xrefs 
            ObjectIdCollection xrefIds = new ObjectIdCollection();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead, false);
                ObjectIdCollection ids = new ObjectIdCollection();
                foreach (ObjectId id in bt)
                {
                    if (!xrefIds.Contains(id))
                    {
                        BlockTableRecord btr = (BlockTableRecord)tr.GetObject(id, OpenMode.ForRead, false);
                        if (btr.IsFromExternalReference == true)
                        {
                            xrefIds.Add(id);
                        }
                    }
                }
            }
            return xrefIds;
        }

        /// <summary>
        /// Matches xrefs by file name only, ignoring folder and extension. For example, a fileName
        /// of D:\b\Plan.dwg matches an xref whose path is .\Plan.dwg. The string comparison is
        /// case-sensitive, so "plan" would not match "Plan". It returns true when at least one
        /// definition matched, with the matches left in xrefIds.
        /// </summary>
        public static bool GetXrefIds(string fileName, out ObjectIdCollection xrefIds)
        {
            Database db = AutoCADApplicationManager.WorkingDatabase;
            xrefIds = new ObjectIdCollection();
            //Determine  Xref ObjectID from name
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead, false) as BlockTable;
                ObjectIdCollection ids = new ObjectIdCollection();
                foreach (ObjectId id in bt)
                {
                    if (!xrefIds.Contains(id))
                    {
                        BlockTableRecord btr = (BlockTableRecord)tr.GetObject(id, OpenMode.ForRead, false);
                        if (btr.IsFromExternalReference == true)
                        {
                            string srcname = btr.PathName;
                            // More than one definition can match if the same name was loaded from
                            // different folders; all of them are collected.
                            if (Path.GetFileNameWithoutExtension(srcname) == Path.GetFileNameWithoutExtension(fileName))
                                xrefIds.Add(id);
                        }
                    }
                }
            }
            if (xrefIds.Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Attaches one drawing as an xref and inserts it once into the current space, which is
        /// model or paper space depending on what is active.
        /// </summary>
        public static void attachXrefs(string fileName, string xrefName, Point3d insPnt, double scale, double rotation, string layerName)
        {
            {
                Database db = AutoCADApplicationManager.WorkingDatabase;
                // An empty name falls back to the file's base name, for example C:\x\Site.dwg
                // becomes Site. A null xrefName is not replaced by this test.
                if (xrefName == "")
                {
                    xrefName = Path.GetFileNameWithoutExtension(fileName);
                }
                using (Transaction tr = AutoCADApplicationManager.StartTransaction())
                {
                    try
                    {
                        // AttachXref creates the xref block definition. The BlockReference built
                        // next is what actually shows it in the drawing.
                        ObjectId xrefid = db.AttachXref(fileName, xrefName);
                        BlockReference acBlkRef = new BlockReference(insPnt, xrefid);
                        BlockTableRecord btr = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                        // The same factor is used on all three axes, so the xref is scaled
                        // uniformly. Rotation is in radians, per the BlockReference API.
                        acBlkRef.ScaleFactors = new Scale3d(scale, scale, scale);
                        acBlkRef.Rotation = rotation;
                        // The reference goes on whatever layer SMLayers.smLayer returns for
                        // layerName.
                        acBlkRef.LayerId = SMLayers.smLayer(layerName, 7, "Continuous", true, "Default", "Default", "XREF_Layer", false);
                        btr.AppendEntity(acBlkRef);
                        tr.AddNewlyCreatedDBObject(acBlkRef, true);
                    }
                    catch
                    {
                        // Any failure is reported on the command line and not rethrown. The
                        // transaction below is still committed.
                        EditorUtils.Write("\nWarning: File: " + fileName + " not attached. ");
                    }
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Attaches every file in one transaction, each under its own base name. A file that fails
        /// is reported and skipped, and the rest are still committed together.
        /// </summary>
        public static void attachXrefs(string[] fileNames, Point3d insPnt, double scale, double rotation, string layerName)
        {
            {
                Database db = AutoCADApplicationManager.WorkingDatabase;
                // Array.Sort reorders the caller's array in place, using the default string
                // comparer, so files are attached in sorted name order.
                Array.Sort(fileNames);
                using (Transaction tr = AutoCADApplicationManager.StartTransaction())
                {
                    foreach (string fileName in fileNames)
                    {
                        try
                        {
                            ObjectId xrefid = db.AttachXref(fileName, Path.GetFileNameWithoutExtension(fileName));
                            BlockReference acBlkRef = new BlockReference(insPnt, xrefid);
                            BlockTableRecord btr = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                            acBlkRef.ScaleFactors = new Scale3d(scale, scale, scale);
                            acBlkRef.Rotation = rotation;
                            acBlkRef.LayerId = SMLayers.smLayer(layerName, 7, "Continuous", true, "Default", "Default", "XREF_Layer", false);
                            btr.AppendEntity(acBlkRef);
                            tr.AddNewlyCreatedDBObject(acBlkRef, true);
                        }
                        catch
                        {
                            EditorUtils.Write("\nWarning: File: " + fileName + " not attached. ");
                        }
                    }
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Same steps as attachXrefs but uses OverlayXref. In AutoCAD, an overlaid xref is not
        /// carried along when this drawing is itself referenced by another.
        /// </summary>
        public static void overlayXrefs(string fileName, string xrefName, Point3d insPnt, double scale, double rotation, string layerName)
        {
            {
                Database db = AutoCADApplicationManager.WorkingDatabase;
                if (xrefName == "")
                {
                    xrefName = Path.GetFileNameWithoutExtension(fileName);
                }
                using (Transaction tr = AutoCADApplicationManager.StartTransaction())
                {
                    try
                    {
                        ObjectId xrefid = db.OverlayXref(fileName, xrefName);
                        BlockReference acBlkRef = new BlockReference(insPnt, xrefid);
                        BlockTableRecord btr = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                        acBlkRef.ScaleFactors = new Scale3d(scale, scale, scale);
                        acBlkRef.Rotation = rotation;
                        acBlkRef.LayerId = SMLayers.smLayer(layerName, 7, "Continuous", true, "Default", "Default", "XREF_Layer", false);
                        btr.AppendEntity(acBlkRef);
                        tr.AddNewlyCreatedDBObject(acBlkRef, true);
                    }
                    catch
                    {
                        EditorUtils.Write("\nWarning: File: " + fileName + " not overlayed. ");
                    }
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Multi-file form of overlayXrefs: the array is sorted in place, each file is overlaid
        /// under its base name, and failures are reported per file.
        /// </summary>
        public static void overlayXrefs(string[] fileNames, Point3d insPnt, double scale, double rotation, string layerName)
        {
            {
                Database db = AutoCADApplicationManager.WorkingDatabase;
                Array.Sort(fileNames);
                using (Transaction tr = AutoCADApplicationManager.StartTransaction())
                {
                    foreach (string fileName in fileNames)
                    {
                        try
                        {
                            ObjectId xrefid = db.OverlayXref(fileName, Path.GetFileNameWithoutExtension(fileName));
                            BlockReference acBlkRef = new BlockReference(insPnt, xrefid);
                            BlockTableRecord btr = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                            acBlkRef.ScaleFactors = new Scale3d(scale, scale, scale);
                            acBlkRef.Rotation = rotation;
                            acBlkRef.LayerId = SMLayers.smLayer(layerName, 7, "Continuous", true, "Default", "Default", "XREF_Layer", false);
                            btr.AppendEntity(acBlkRef);
                            tr.AddNewlyCreatedDBObject(acBlkRef, true);
                        }
                        catch
                        {
                            EditorUtils.Write("\nWarning: File: " + fileName + " not overlayed. ");
                        }
                    }
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Detaches by the record's ObjectId from the active document's database, which removes the
        /// definition together with its references.
        /// </summary>
        public static void detachXref(BlockTableRecord btr)
        {
            acAppMgd.DocumentManager.MdiActiveDocument.Database.DetachXref(btr.ObjectId);
        }

        // Open the Xref file for editing
        // The current working directory needs to be set to the location of the
        // drawing file if it makes a reference in it relatively.
        // SetCurrentDirectory can be used to set that up.
        // The ".\" path specifier means relative to the location of the DWG 
        // containing the external reference.
        public static void openXref(BlockTableRecord btr)
        {
            // PathName holds the path as stored in the drawing, so it can be relative.
            string xrefFullPath = btr.PathName;
            // Any path containing .\ is treated as relative, which includes ..\ forms as well. For
            // example, with the active drawing at C:\Proj\A.dwg, .\Xr\B.dwg resolves to
            // C:\Proj\Xr\B.dwg.
            if (xrefFullPath.Contains(@".\"))
            {
                string dwgRelDir = acAppMgd.DocumentManager.MdiActiveDocument.Database.Filename;
                // This changes the process-wide current directory, and the change is left in place
                // after the method returns.
                System.IO.Directory.SetCurrentDirectory(System.IO.Path.GetDirectoryName(dwgRelDir));
                xrefFullPath = System.IO.Path.GetFullPath(xrefFullPath);
            }
            // A missing target file makes the method return silently, with no message.
            if (!System.IO.File.Exists(xrefFullPath)) return;
            // The false argument asks to open the drawing for writing. AutoCAD can still open it
            // read-only, for example when the file is in use, which the next check reports.
            Document doc = acAppMgd.DocumentManager.Open(xrefFullPath, false);
            if (doc.IsReadOnly == true) // Warn the user if the Xref target was opened in read-only mode
            {
                MessageBox.Show(doc.Name + " opened in read-only mode.",
                                      "OpenXrefs",
                                      MessageBoxButtons.OK,
                                      MessageBoxIcon.Exclamation);
            }
        }

        public static void bindXrefs(ObjectIdCollection xrefIds)
        {
            acAppMgd.DocumentManager.MdiActiveDocument.Database.BindXrefs(xrefIds, false); // FALSE = Bind; TRUE = Insert
        }

        public static void reloadXrefs(ObjectIdCollection xrefIds)
        {
            // Reloads the listed definitions from their files in a single call on the active
            // document's database.
            acAppMgd.DocumentManager.MdiActiveDocument.Database.ReloadXrefs(xrefIds);
        }

        public static void unloadXrefs(ObjectIdCollection xrefIds)
        {
            // Unloads the listed definitions; they stay defined in the drawing and can be reloaded
            // later.
            acAppMgd.DocumentManager.MdiActiveDocument.Database.UnloadXrefs(xrefIds);
        }
        #endregion
    }

    public delegate void SMObjectEventHandler (Object sender);
    public delegate void DwgVarEventHandler(object sender, DwgVarEventArgs e);
}
