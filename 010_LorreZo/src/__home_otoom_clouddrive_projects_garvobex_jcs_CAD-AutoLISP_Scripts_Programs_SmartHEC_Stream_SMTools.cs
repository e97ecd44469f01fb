/*
 * Gives access to the AutoCAD COM application and to the active drawing's layer names. The private
 * SMTools constructor takes the host's application object and otherwise creates one from its
 * ProgID, and AcadApp returns it through Instance. GetLayerNames reads the layer table in a
 * read-only transaction, filters by off and frozen state, and sorts with LayerNameComparer.
 * GetOrCreateAcadInstance separately attaches to or starts AutoCAD.
 */
#region Using directives

using System;

using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using AcadServices=Autodesk.AutoCAD.ApplicationServices;
using AcadRuntime=Autodesk.AutoCAD.Runtime;
using AcadEditorInput=Autodesk.AutoCAD.EditorInput;
using AcadColors = Autodesk.AutoCAD.Colors;
using AcadWindows = Autodesk.AutoCAD.Windows;
using AcadGeometry=Autodesk.AutoCAD.Geometry;
using AcadDatabaseServices=Autodesk.AutoCAD.DatabaseServices;
using AcadInterop=Autodesk.AutoCAD.Interop;

#endregion

namespace LorreZo
{
	public partial class SMTools
	{
		private const string m_sAcadProdID = "AutoCAD.Application";
		private AcadInterop.IAcadApplication acadApp = null;

		public class LayerNameComparer : IComparer
		{
			int IComparer.Compare(Object x, Object y)
			{
				char[] xtext = ((string)x).ToUpper().ToCharArray();
				char[] ytext = ((string)y).ToUpper().ToCharArray();
				int length = xtext.Length;
				if (ytext.Length < length) length = ytext.Length; // find smallest length;
				int index = 0;
				int result = 0;

				// Compares characters up to the shorter length. The bound check runs after each
				// comparison, so the last shared index is still compared; e.g. "ab" vs "ABC"
				// uppercases to equal pairs at indexes 0 and 1, stopping with result 0.
				for (length--; ((result = xtext[index].CompareTo(ytext[index])) == 0) && (index < length); index++)
				{
				}
				if (result == 0) // strings are same until the shortest string ended
				{
					// For "ab" vs "ABC" this gives 2.CompareTo(3), so the shorter name sorts
					// first.
					result = xtext.Length.CompareTo(ytext.Length); // so compare lengths
				}
				return result;
			}
		}

		// Singleton constructor
		private SMTools()
		{
			try
			{
				// Inside the AutoCAD host this yields the running application; otherwise the catch
				// starts one from the ProgID.
				acadApp = (AcadInterop.IAcadApplication)AcadServices.Application.AcadApplication;
			}
			catch (Exception)
			{
				Type type = Type.GetTypeFromProgID(m_sAcadProdID);
				acadApp = (AcadInterop.IAcadApplication)Activator.CreateInstance(type, true);
			}
		}

		public static AcadInterop.IAcadApplication AcadApp
		{
			get { return Instance.acadApp; }
		}

		public static ArrayList GetThawedLayerNames()
		{
			return GetLayerNames(true, false);
		}

		public static ArrayList GetLayerNames(bool includeOff, bool includeFrozen)
		{
			ArrayList ret = new ArrayList();
			AcadDatabaseServices.Database db = AcadServices.Application.DocumentManager.MdiActiveDocument.Database;
			AcadDatabaseServices.Transaction trans;

			using (trans = db.TransactionManager.StartTransaction())
			{
				AcadDatabaseServices.LayerTable layt;
				layt = (AcadDatabaseServices.LayerTable)trans.GetObject(db.LayerTableId, AcadDatabaseServices.OpenMode.ForRead);

				// iterate through the layers
				foreach (AcadDatabaseServices.ObjectId layerId in layt)
				{
					// open the LayerTableRecord to read its name
					AcadDatabaseServices.LayerTableRecord lyrtblrec;
					lyrtblrec = (AcadDatabaseServices.LayerTableRecord)trans.GetObject(layerId, AcadDatabaseServices.OpenMode.ForRead);

					// A layer is kept unless it is off while includeOff is false, or frozen while
					// includeFrozen is false.
					if ((includeOff || !lyrtblrec.IsOff) && (includeFrozen || !lyrtblrec.IsFrozen))
						ret.Add(lyrtblrec.Name);
				}

				ret.Sort(new LayerNameComparer());

				// Messages in the transaction manager queue there for undo purposes only...
				// Abort won't undo a new table entry.
				trans.Abort();
			}

			return ret;
		}

		// startup AutoCAD object...
		public static AcadInterop.AcadApplication GetOrCreateAcadInstance()
		{
			AcadInterop.AcadApplication acadApp = null;
			try
			{
				// Attaches to a running instance registered under this ProgID, otherwise tries to
				// create a new one; returns null if both fail.
				acadApp = (AcadInterop.AcadApplication)Marshal.GetActiveObject("AutoCAD.Application.17.2");
			}
			catch
			{
				try
				{
					acadApp = new AcadInterop.AcadApplicationClass();
				}
				catch
				{
				}
			}

			return acadApp;
		}
	}
}
