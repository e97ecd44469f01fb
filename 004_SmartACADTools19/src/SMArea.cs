/*
 * Recalculates the area of a hatch or polyline that carries "LorreZo_Area" XData and rewrites the
 * two text labels linked to it. Label prefixes, suffixes and precisions are read through
 * SMTools.SetEnv. The hex handle strings at XData positions 1 and 2 are turned into ObjectIds. The
 * area is formatted twice: once in drawing units, and once divided by an acre or hectare factor.
 * Both labels are updated in one transaction, which is committed in finally even when a step
 * throws.
 */
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace VellaVo.ACADTools
{
	public class SMArea
	{

		/// <summary>
		/// Does nothing when the object has no area XData. Empty catch blocks swallow errors, so a
		/// failed lookup or cast leaves that label unchanged.
		/// </summary>
		public static void smUpdArLb(ObjectId   objId)
		{
			//'This routine will recalculate the area label in the specified
			//'object and update the label text accordingly...

			Database   thisDB;
			thisDB = AutoCADApplicationManager.WorkingDatabase;
			string unitType;
			unitType = SMSetup.GetUnitType();
			string A1FP;
			A1FP = SMTools.SetEnv("Inquiry:A1FPrefix", "", " ");
			string A1FS;
			A1FS = SMTools.SetEnv("Inquiry:A1FSuffic", " SF", " ");
			string A1MP;
			A1MP = SMTools.SetEnv("Inquiry:A1MPrefix", "", " ");
			string A1MS;
			A1MS = SMTools.SetEnv("Inquiry:A1MSuffic", " SQ METERS", " ");
			string A1Precision;
			A1Precision = SMTools.SetEnv("Inquiry:A1Precision", "2", "0 1 2 3 4 5 6 7 8");
			string A2FP;
			A2FP = SMTools.SetEnv("Inquiry:A2FPrefix", "", " ");
			string A2FS;
			A2FS = SMTools.SetEnv("Inquiry:A2FSuffic", " ACRES", " ");
			string A2MP;
			A2MP = SMTools.SetEnv("Inquiry:A2MPrefix", "", " ");
			string A2MS;
			A2MS = SMTools.SetEnv("Inquiry:A2MSuffic", " HECTARES", " ");
			string A2Precision;
			A2Precision = SMTools.SetEnv("Inquiry:A2Precision", "2", "0 1 2 3 4 5 6 7 8");

			ResultBuffer rb;
			rb = new ResultBuffer();
			string objtype;
			objtype = "";
			using (Transaction t = AutoCADApplicationManager.StartTransaction())
			{
				try
				{
					Autodesk.AutoCAD.DatabaseServices.DBObject obj = t.GetObject(objId, OpenMode.ForWrite);
					// objtype is the runtime class name, so only exactly Hatch, Polyline or
					// Polyline2d produce an area; any other type leaves area at 0.
					objtype = obj.GetType().Name;
					rb = SMEED.GetXData(obj, "LorreZo_Area");
					if ((rb != null))
					{
						//' Get handles
						string msID;
						msID = (string)SMEED.ResultBufferGetValueAt(rb, 1);
						string asID;
						asID = (string)SMEED.ResultBufferGetValueAt(rb, 2);
						ObjectId ms;
						ms = ObjectId.Null;
						ObjectId @as;
						@as = ObjectId.Null;
						if ("" != msID)
						{
							try
							{
								Int64 l;
								// Handles are stored as hex text; for example "1A3" parses to 419.
								// A bad string or missing handle leaves the id as ObjectId.Null,
								// and that label is skipped.
								l = System.Convert.ToInt64(msID, 16);
								Handle id;
								id = new Autodesk.AutoCAD.DatabaseServices.Handle(l);
								ms = thisDB.GetObjectId(false, id, 0);
							}
							catch
							{
							}
						}
						if ("" != asID)
						{
							try
							{
								Int64 l;
								l = System.Convert.ToInt64(asID, 16);
								Handle id;
								id = new Autodesk.AutoCAD.DatabaseServices.Handle(l);
								@as = thisDB.GetObjectId(false, id, 0);
							}
							catch
							{
							}
						}

						//' Calc area
						double area;
						area = 0;
						if ("Hatch" == objtype)
						{

							var hatch = obj as Hatch;
							area = hatch.Area;
						}
						else if ("Polyline" == objtype)
						{

							var polyline = obj as Polyline;
							area = polyline.Area;
						}
						else if ("Polyline2d" == objtype)
						{
							var polyline = obj as Polyline2d;
							area = polyline.Area;

						}

						string P;
						P = "";
						string S;
						S = "";
						string P2;
						P2 = "";
						string S2;
						S2 = "";
						double factor;
						factor = 0;
						// Any unit type other than "Meters" uses the feet prefixes and suffixes.
						if ("Meters" == unitType)
						{
							P = A1MP; S = A1MS;
							P2 = A2MP; S2 = A2MS;
							factor = 10000;
						}
						else
						{
							P = A1FP; S = A1FS;
							P2 = A2FP; S2 = A2FS;
							// There are 43560 square feet per acre, so an area of 87120 gives 2
							// for the second label; the metric branch uses 10000 square metres per
							// hectare.
							factor = 43560;
						}
						// A zero area, including unsupported object types, only prints a message
						// and leaves both labels with their old text.
						if (((area == 0)))
						{
							EditorUtils.Write("\nAutoCAD cannot find area for selected object. ");
						}
						else
						{
							string areaLBStr;
							areaLBStr = P + SMString.DoNum(area, System.Convert.ToInt16(A1Precision)) + S;
							string areaLB2Str;
							areaLB2Str = P2 + SMString.DoNum(area / factor, System.Convert.ToInt16(A2Precision)) + S2;

							//' Update labels
							if (ms != ObjectId.Null)
							{
								try
								{

									var dbText = t.GetObject(ms, OpenMode.ForWrite, true) as DBText;
									dbText.TextString = areaLBStr;
									// Masking is applied again only when UnMask returns true.
									if (SMMasking.UnMask(ms))
									{
										SMMasking.Mask(ms, false);
									}
								}
								catch
								{
								}
							}
							if (@as != ObjectId.Null)
							{
								try
								{

									var dbText = t.GetObject(@as, OpenMode.ForWrite, true) as DBText;
									dbText.TextString = areaLB2Str;
									if (SMMasking.UnMask(@as))
									{
										SMMasking.Mask(@as, false);
									}
								}
								catch
								{
								}
							}
						}
					}
				}
				catch
				{
				}
				finally
				{
					// Commit runs in finally, so changes made before an exception are kept.
					t.Commit();
				}
			}
		}

	}
}
