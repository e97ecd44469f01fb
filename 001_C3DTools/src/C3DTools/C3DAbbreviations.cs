/*
 * Lets AutoLISP read and write the Civil 3D drawing's general-text left and right abbreviations
 * through two functions. Both functions work on CivilApplication.ActiveDocument settings. Each
 * starts a transaction and commits it in finally, whether or not the settings calls throw.
 * Exceptions from the settings calls are printed to the command line and are not raised to the
 * Lisp caller.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil;
using VellaVo.C3DTools;
// This line is not mandatory, but improves loading performances
[assembly: CommandClass(typeof(VellaVo.C3DTools.C3DAbbreviations))]
namespace VellaVo.C3DTools
{
	class C3DAbbreviations
	{

		/// <summary>
		/// Returns a list of two text values, left then right. The starting LT and RT values are
		/// never returned, because strings are added only after both settings reads succeed. If
		/// either read throws, the caller gets an empty buffer and the error text is printed.
		/// </summary>
		[LispFunction("smOffAbbGet")]
		public ResultBuffer smOffAbbGet(ResultBuffer resBuf)
		{
			Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
			ResultBuffer rb1 = new ResultBuffer();
			string left = "LT";
			string right = "RT";
			using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
			{
				try
				{
					Autodesk.Civil.ApplicationServices.CivilDocument drwg = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
					left = drwg.Settings.DrawingSettings.AbbreviationsSettings.GeneralText.Left;
					right = drwg.Settings.DrawingSettings.AbbreviationsSettings.GeneralText.Right;
					rb1.Add(new TypedValue((int)LispDataType.Text, left));
					rb1.Add(new TypedValue((int)LispDataType.Text, right));
				}
				catch (System.Exception e)
				{
					ed.WriteMessage("Exception Message is  : " + e.Message.ToString());
				}
				finally
				{
					tr.Commit();
				}
			}
			return rb1;
		}
		/// <summary>
		/// Takes exactly two string arguments, left then right, and returns true only when both
		/// assignments finished. The checks run in order (null, fewer than two, more than two, then
		/// type). Each failed check prints a message and returns false before any setting is
		/// touched.
		/// </summary>
		[LispFunction("smOffAbbSet")]
		public bool smOffAbbSet(ResultBuffer resbuf)
		{
			Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
			ResultBuffer rb1 = new ResultBuffer();
			bool allSet = false;
			if (resbuf == null)
			{
				ed.WriteMessage("\n; error too few arguments: left, right ");
				return false;
			}
			Array argArray = (Array)resbuf.AsArray();
			if (argArray.Length < 2)
			{
				ed.WriteMessage("\n; error too few arguments: left, right ");
				return false;
			}
			if (2 < argArray.Length)
			{
				ed.WriteMessage("\n; error too many arguments: left, right ");
				return false;
			}
			TypedValue[] resArry = (TypedValue[])resbuf.AsArray();

			for (int strings = 0; strings < 2; strings++)
			{
				if (resArry[strings].TypeCode != (Int16)LispDataType.Text)
				{
					ed.WriteMessage("\nInvalid argument. All arguments at not strings. ");
					return false;
				}
			}
			String left = Convert.ToString(((Autodesk.AutoCAD.DatabaseServices.TypedValue)argArray.GetValue(0)).Value);
			String right = Convert.ToString(((Autodesk.AutoCAD.DatabaseServices.TypedValue)argArray.GetValue(1)).Value);
			using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
			{
				try
				{
					Autodesk.Civil.ApplicationServices.CivilDocument cDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
					// If the left assignment succeeds and the right one throws, the new left value
					// stays in place and the method returns false.
					cDoc.Settings.DrawingSettings.AbbreviationsSettings.GeneralText.Left = left;
					cDoc.Settings.DrawingSettings.AbbreviationsSettings.GeneralText.Right = right;
					allSet = true;

				}
				catch (System.Exception e)
				{
					ed.WriteMessage("Exception Message is  : " + e.Message.ToString());
				}
				finally
				{
					tr.Commit();
				}
			}
			return allSet;
		}
	}
}
