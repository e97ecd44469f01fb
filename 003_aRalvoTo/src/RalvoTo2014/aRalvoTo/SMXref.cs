/*
 * Finds and manages external references (xrefs) in AutoCAD drawings. The lookup methods scan the
 * block table for definitions flagged IsFromExternalReference and return their paths or ids. The
 * attach and overlay methods create each xref, place one block reference to it in the current
 * space and report each failed file without stopping. The two processXrefs methods let the user
 * pick block references, reduce them to distinct xref definitions and hand these to a callback,
 * whose two delegate types match detachXref/openXref and bindXrefs/reloadXrefs/unloadXrefs.
 * filterXrefIds must run inside a transaction the caller has opened.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using DialogResult = System.Windows.Forms.DialogResult;

namespace VellaVo.ACADTools
{
	public class SMXref
	{
		public static string xRefPathRoot = "";

		/// <summary>
		/// Returns the PathName of every xref definition in the working database, in block table
		/// order; an empty list if there are none.
		/// </summary>
		public static List<string> GetXrefNames()
		{
			Database db = AutoCADApplicationManager.WorkingDatabase;
			List<string> strs = new List<string>();
			ObjectIdCollection xrefIds = new ObjectIdCollection();
			using (Transaction trans = db.TransactionManager.StartTransaction())
			{
				BlockTable blockTbl = (BlockTable) trans.GetObject(db.BlockTableId, OpenMode.ForRead, false, false);
				foreach (ObjectId id in blockTbl)
				{
					if (xrefIds.Contains(id))
					{
						continue;
					}
					BlockTableRecord blockTblRcd = (BlockTableRecord) id.GetObject(OpenMode.ForRead, false);
					if (!blockTblRcd.IsFromExternalReference)
					{
						continue;
					}
					// PathName is the path as stored, so it may be relative rather than a full
					// path.
					string name = blockTblRcd.PathName;
					strs.Add(name);
					xrefIds.Add(id);
				}
			}
            return strs;
		}

		/// <summary>
		/// bindXrefs, reloadXrefs and unloadXrefs match this signature, so they can be passed to
		/// processXrefs.
		/// </summary>
		public delegate void ProcessMultipleXrefs(ObjectIdCollection xrefIds);

		/// <summary>
		/// detachXref and openXref match this signature; the callback gets each xref definition
		/// already opened for read.
		/// </summary>
		public delegate void ProcessSingleXref(BlockTableRecord btr);

		/// <summary>
		/// Keeps only the ids whose block definition is an xref, dropping duplicates, so three ids
		/// of one xref yield one entry.
		/// </summary>
		public static ObjectIdCollection filterXrefIds(ObjectIdCollection blockIds)
		{
			ObjectIdCollection xrefIds = new ObjectIdCollection();
			foreach (ObjectId id in blockIds)
			{
				if (xrefIds.Contains(id))
				{
					continue;
				}
				// ObjectId.GetObject opens through the database's top transaction, so this throws
				// unless the caller has one open, as processXrefs does.
				BlockTableRecord blockTblRcd = (BlockTableRecord) id.GetObject(OpenMode.ForRead, false);
				if (blockTblRcd.IsFromExternalReference)
				{
					xrefIds.Add(id);
				}
			}
			return xrefIds;		
		}

		/// <summary>
		/// Same scan as GetXrefNames but returns the definition ids, ready for bindXrefs,
		/// reloadXrefs or unloadXrefs.
		/// </summary>
		public static ObjectIdCollection GetXrefIds()
		{
			Database db = AutoCADApplicationManager.WorkingDatabase;
			ObjectIdCollection xrefIds = new ObjectIdCollection();
			using (Transaction trans = db.TransactionManager.StartTransaction())
			{
				BlockTable blockTbl = (BlockTable) trans.GetObject(db.BlockTableId, OpenMode.ForRead, false, false);
				foreach (ObjectId id in blockTbl)
				{
					if (xrefIds.Contains(id))
					{
						continue;
					}
					BlockTableRecord blockTblRcd = (BlockTableRecord) id.GetObject(OpenMode.ForRead, false);
					if (blockTblRcd.IsFromExternalReference)
					{
						xrefIds.Add(id);
					}
				}
			}
			return xrefIds;
		}

		/// <summary>
		/// Returns true with the ids of every xref whose file name matches fileName, or false with
		/// an empty collection.
		/// </summary>
		public static bool GetXrefIds(string fileName, out ObjectIdCollection xrefIds)
		{
			Database db = AutoCADApplicationManager.WorkingDatabase;
			xrefIds = new ObjectIdCollection();
			using (Transaction trans = db.TransactionManager.StartTransaction())
			{
				BlockTable blockTbl = (BlockTable) trans.GetObject(db.BlockTableId, OpenMode.ForRead, false, false);
				foreach (ObjectId id in blockTbl)
				{
					if (xrefIds.Contains(id))
					{
						continue;
					}
					BlockTableRecord blockTblRcd = (BlockTableRecord) id.GetObject(OpenMode.ForRead, false);

					//////////////////////////////
					// Check whether it is an xref
					//////////////////////////////
					if (!blockTblRcd.IsFromExternalReference)
					{
						continue;
					}
					// Only the file names without folder or extension are compared,
					// case-sensitively: "C:\a\Plan.dwg" matches "Plan" and "D:\b\Plan.dxf" but not
					// "plan.dwg".
					string name = blockTblRcd.PathName;

					////////////////////////////////////////////////
					// Check whether the xref name equals <fileName>
					////////////////////////////////////////////////
					if (Path.GetFileNameWithoutExtension(name) != Path.GetFileNameWithoutExtension(fileName))
					{
						continue;
					}
					xrefIds.Add(id);
				}
			}
			if (xrefIds.Count != 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		//////////////////////////////////////////////////////////////
		// Attach and place <fileName> as an xref locating insPnt,
		// using scale and rotation
		//////////////////////////////////////////////////////////////
		public static void attachXrefs(string fileName, string xrefName, Point3d insPnt, double scale, double rotation, string layerName)
		{
			Database db = AutoCADApplicationManager.WorkingDatabase;
			// An empty xrefName becomes the file name without extension, e.g. "C:\x\Site.dwg"
			// gives the block name "Site".
			if (xrefName == "")
			{
				xrefName = Path.GetFileNameWithoutExtension(fileName);
			}
			// Start a transaction
			using (Transaction tr = AutoCADApplicationManager.StartTransaction())
			{
				try
				{
					// Attach <fileName> as an xref
					ObjectId xrefId = db.AttachXref(fileName, xrefName);
					// Add an Xref as BlockReference
					BlockReference blockRef = new BlockReference(insPnt, xrefId);
					// Open the Blocktable record Model space for write
					BlockTableRecord btrMS = (BlockTableRecord) tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                    // Uniform scale on all three axes; Rotation is in radians.
                    blockRef.ScaleFactors = new Scale3d(scale, scale, scale);
                    blockRef.Rotation = rotation;
                    blockRef.LayerId = SMLayers.smLayer(layerName, 7, "Continuous", true, "Default", "Default", "XREF_Layer", false);
					btrMS.AppendEntity(blockRef);
					tr.AddNewlyCreatedDBObject(blockRef, true);
				}
				catch
				{
					// Any exception is only reported, and the transaction is still committed, so
					// whatever succeeded before the failure, such as the attached definition,
					// stays in the drawing.
					EditorUtils.Write("\nWarning: File: " + fileName + " not attached. ");
				}
				// Commit the changes and dispose the transaction
				tr.Commit();
			}
		}

		/// <summary>
		/// Attaches each file under its own file name, all placed at the same point with the same
		/// scale, rotation and layer, in one transaction.
		/// </summary>
		public static void attachXrefs(string[] fileNames, Point3d insPnt, double scale, double rotation, string layerName)
		{
			Database db = AutoCADApplicationManager.WorkingDatabase;
            // Sorts the caller's array in place, so files are attached in sorted order and the
            // caller sees the array reordered.
            Array.Sort(fileNames);

			// Start a transaction
			using (Transaction tr = AutoCADApplicationManager.StartTransaction())
			{
				// A failure on one file is reported and the loop goes on; the transaction commits
				// whatever the other files produced.
				foreach (string fileName in fileNames)
				{
					try
					{
						// Attach <fileName> as an xref
						ObjectId xrefId = db.AttachXref(fileName, Path.GetFileNameWithoutExtension(fileName));
						// Add an Xref as BlockReference
						BlockReference blockRef = new BlockReference(insPnt, xrefId);
						// Open the Blocktable record Model space for write
						BlockTableRecord btrMS = (BlockTableRecord) tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                        blockRef.ScaleFactors = new Scale3d(scale, scale, scale);
                        blockRef.Rotation = rotation;
                        blockRef.LayerId = SMLayers.smLayer(layerName, 7, "Continuous", true, "Default", "Default", "XREF_Layer", false);
						btrMS.AppendEntity(blockRef);
						tr.AddNewlyCreatedDBObject(blockRef, true);
					}
					catch
					{
						EditorUtils.Write("\nWarning: File: " + fileName + " not attached. ");
					}
				}

				// Commit the changes and dispose the transaction
				tr.Commit();
			}
		}

		//////////////////////////////////////////////////////////////
		// Overlay and place <fileName> as an xref locating insPnt,
		// using scale and rotation
		//////////////////////////////////////////////////////////////
		public static void overlayXrefs(string fileName, string xrefName, Point3d insPnt, double scale, double rotation, string layerName)
		{
			// Same steps as the single-file attachXrefs, but with OverlayXref, so the xref is not
			// carried into drawings that in turn reference this one.
			Database db = AutoCADApplicationManager.WorkingDatabase;
			if (xrefName == "")
			{
				xrefName = Path.GetFileNameWithoutExtension(fileName);
			}

			// Start a transaction
			using (Transaction tr = AutoCADApplicationManager.StartTransaction())
			{
				try
				{
					// Overlay <fileName> as an xref
					ObjectId xrefId = db.OverlayXref(fileName, xrefName);
					// Add the Xref as BlockReference
					BlockReference blockRef = new BlockReference(insPnt, xrefId);
					// Open the Blocktable record Model space for write
					BlockTableRecord btrMS = (BlockTableRecord) tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                    blockRef.ScaleFactors = new Scale3d(scale, scale, scale);
                    blockRef.Rotation = rotation;
                    blockRef.LayerId = SMLayers.smLayer(layerName, 7, "Continuous", true, "Default", "Default", "XREF_Layer", false);
					btrMS.AppendEntity(blockRef);
					tr.AddNewlyCreatedDBObject(blockRef, true);
				}
				catch
				{
					EditorUtils.Write("\nWarning: File: " + fileName + " not overlayed. ");
				}
				// Commit the changes and dispose the transaction
				tr.Commit();
			}
		}

		/// <summary>
		/// Overlay counterpart of the multi-file attachXrefs: sorts the array in place, places
		/// every file at the same point and commits despite per-file failures.
		/// </summary>
		public static void overlayXrefs(string[] fileNames, Point3d insPnt, double scale, double rotation, string layerName)
		{
			Database db = AutoCADApplicationManager.WorkingDatabase;
            Array.Sort(fileNames);

			// Start a transaction
			using (Transaction tr = AutoCADApplicationManager.StartTransaction())
			{
				foreach (string fileName in fileNames)
				{
					try
					{
						// Overlay <fileName> as an xref
						ObjectId xrefId = db.OverlayXref(fileName, Path.GetFileNameWithoutExtension(fileName));
						// Add an Xref as BlockReference
						BlockReference blockRef = new BlockReference(insPnt, xrefId);
						// Open the Blocktable record Model space for write
						BlockTableRecord btrMS = (BlockTableRecord) tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                        blockRef.ScaleFactors = new Scale3d(scale, scale, scale);
                        blockRef.Rotation = rotation;
                        blockRef.LayerId = SMLayers.smLayer(layerName, 7, "Continuous", true, "Default", "Default", "XREF_Layer", false);
						btrMS.AppendEntity(blockRef);
						tr.AddNewlyCreatedDBObject(blockRef, true);
					}
					catch
					{
						EditorUtils.Write("\nWarning: File: " + fileName + " not overlayed. ");
					}
				}

				// Commit the changes and dispose the transaction
				tr.Commit();
			}
		}

		/// <summary>
		/// Works on the active document's database, not the working database used elsewhere; any
		/// exception from DetachXref reaches the caller.
		/// </summary>
		public static void detachXref(BlockTableRecord btr)
		{
			Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database.DetachXref(btr.ObjectId);
		}

		public static void openXref(BlockTableRecord btr)
		{
			string fileName = btr.PathName;
			// A path holding ".\" (as in ".\sub\a.dwg" or "..\a.dwg") is relative and is resolved
			// against the folder of the active drawing.
			if (fileName.Contains(".\\"))
			{
				string curDocName = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database.Filename;
				// Changes the process-wide current directory and leaves it changed, because
				// Path.GetFullPath resolves against it.
				System.IO.Directory.SetCurrentDirectory(Path.GetDirectoryName(curDocName));
				fileName = Path.GetFullPath(fileName);
			}

			// A missing file is skipped without any message.
			if (!File.Exists(fileName))
			{
				return;
			}
			Autodesk.AutoCAD.ApplicationServices.Document doc =
				Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Open(fileName, false);
			// Open asks for write access; if the file could only be opened read-only, the user is
			// warned.
			if (doc.IsReadOnly)
			{
				MessageBox.Show(doc.Name + " opened in read-only mode.",
					"OpenXrefs", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// false asks for a bind rather than an insert, so the xref's named objects keep a name
		/// prefixed with the xref name instead of merging.
		/// </summary>
		public static void bindXrefs(ObjectIdCollection xrefIds)
		{
			Database database = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
			database.BindXrefs(xrefIds, false);
		}

		public static void reloadXrefs(ObjectIdCollection xrefIds)
		{
			Database database = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
			database.ReloadXrefs(xrefIds);
		}

		public static void unloadXrefs(ObjectIdCollection xrefIds)
		{
			Database database = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
			database.UnloadXrefs(xrefIds);
		}

		/// <summary>
		/// Prompts for block references and calls process once for each distinct xref definition
		/// among them, inside one transaction.
		/// </summary>
		public static void processXrefs(string promptMessage, ProcessSingleXref process)
		{
			Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

			// Select a block reference
			TypedValue[] tvs = new TypedValue[1] 
			{
				new TypedValue((int) DxfCode.Start, "INSERT")
			};

			ed.WriteMessage(promptMessage);

			// Group 0 "INSERT" limits the selection to block references; a cancelled or empty pick
			// returns without calling process.
			SelectionFilter filter = new SelectionFilter(tvs);
			PromptSelectionResult rslt = ed.GetSelection(filter);

			if (rslt.Status != PromptStatus.OK)
				return;

			// Open the selected object for read
			ObjectId[] objIds = rslt.Value.GetObjectIds();
			Database database = AutoCADApplicationManager.WorkingDatabase;
			Transaction tr = database.TransactionManager.StartTransaction();
			try
			{
				ObjectIdCollection xBtrIds = new ObjectIdCollection();
				foreach (ObjectId bRefId in objIds)
				{
					// The final true opens references on locked layers too, so such selections are
					// not refused.
					BlockReference bRef =
						(BlockReference) tr.GetObject(bRefId, OpenMode.ForRead, false, true);
					ObjectId btrId = bRef.BlockTableRecord;
					// Every definition seen, xref or not, is recorded, so picking five references
					// to one xref calls process only once.
					if (!xBtrIds.Contains(btrId))
					{
						xBtrIds.Add(btrId);
						BlockTableRecord xBtr = (BlockTableRecord) tr.GetObject(btrId, OpenMode.ForRead);
						if (xBtr.IsFromExternalReference)
						{
							process(xBtr);
						}
					}
				}

				// Commit happens only after every callback; if a callback throws, the finally
				// block disposes the transaction uncommitted, aborting changes made through it.
				tr.Commit();
			}
			finally
			{
				tr.Dispose();
			}
		}

		/// <summary>
		/// Collects the definitions of all picked references and passes the xref ones to process as
		/// one collection, while the transaction is still open.
		/// </summary>
		public static void processXrefs(string promptMessage, ProcessMultipleXrefs process)
		{
			Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

			// Select a block reference
			TypedValue[] tvs = new TypedValue[1] 
			{
				new TypedValue((int) DxfCode.Start, "INSERT")
			};

			ed.WriteMessage(promptMessage);

			SelectionFilter filter = new SelectionFilter(tvs);
			PromptSelectionResult rslt = ed.GetSelection(filter);

			if (rslt.Status != PromptStatus.OK)
				return;

			// Open the selected object for read
			ObjectId[] objIds = rslt.Value.GetObjectIds();
			Database database = AutoCADApplicationManager.WorkingDatabase;
			Transaction tr = database.TransactionManager.StartTransaction();
			try
			{
				ObjectIdCollection xBtrIds = new ObjectIdCollection();
				foreach (ObjectId bRefId in objIds)
				{
					BlockReference bRef =
						(BlockReference) tr.GetObject(bRefId, OpenMode.ForRead, false, true);
					// Duplicates are added here; filterXrefIds removes them.
					xBtrIds.Add(bRef.BlockTableRecord);
				}
				// Must stay inside the try, because filterXrefIds opens objects through this open
				// transaction.
				ObjectIdCollection xrefIds = filterXrefIds(xBtrIds);
				// Nothing is called when none of the picked references is an xref.
				if (xrefIds.Count != 0)
				{
					process(xrefIds);
				}
				tr.Commit();
			}
			finally
			{
				tr.Dispose();
			}
		}
	}
}
