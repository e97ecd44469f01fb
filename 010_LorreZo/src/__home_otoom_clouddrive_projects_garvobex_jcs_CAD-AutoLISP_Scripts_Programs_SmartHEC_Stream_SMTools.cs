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
	public class SMTools
	{
		private static SMTools instance = new SMTools();
		private const string m_sAcadProdID = "AutoCAD.Application";
		private AcadInterop.IAcadApplication acadApp = null;
		private const int maxResultLength = 511;
		private static string processCycleText = "|";

		// spin the cursor - just for comfort
		public static void SMLoadCycle(string prompt)
		{
			AcadEditorInput.Editor ed = AcadServices.Application.DocumentManager.MdiActiveDocument.Editor;
			// spin the cursor - just for comfort
			if (processCycleText == @"\")
				processCycleText = "|";
			else
				if (processCycleText == "|")
					processCycleText = "/";
				else
					if (processCycleText == "/")
						processCycleText = "-";
					else
						if (processCycleText == "-")
							processCycleText = @"\";
						else
							processCycleText = @"\";
			ed.WriteMessage(prompt + processCycleText);
		}

		public static SMTools Instance
		{
			get
			{
				return instance;
			}
		}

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

				for (length--; ((result = xtext[index].CompareTo(ytext[index])) == 0) && (index < length); index++)
				{
				}
				if (result == 0) // strings are same until the shortest string ended
				{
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

		public static AcadEditorInput.PromptResult GetYesNo(string prompt, bool defVal)
		{
			AcadEditorInput.Editor ed = AcadServices.Application.DocumentManager.MdiActiveDocument.Editor;
			AcadEditorInput.PromptKeywordOptions pko = new AcadEditorInput.PromptKeywordOptions(prompt);
			pko.Keywords.Add("Yes");
			pko.Keywords.Add("No");
			pko.Keywords.Default = defVal ? "Yes" : "No";
			return ed.GetKeywords(pko);
		}

		public static ArrayList GetThawedLayerNames()
		{
			return GetLayerNames(true, false);
		}

		// set layer properties or create new layer
        public static AcadDatabaseServices.ObjectId SMLayer(string layerName, short color, string ltypeName, bool plottable, string lineweight, string pStyleName, string description, bool update)
		{
			AcadDatabaseServices.ObjectId layerId;
			AcadDatabaseServices.Database db = AcadServices.Application.DocumentManager.MdiActiveDocument.Database;
			AcadDatabaseServices.Transaction trans;
			bool isStyleMode = db.PlotStyleMode;

			using (trans = db.TransactionManager.StartTransaction())
			{
				AcadDatabaseServices.LayerTable layt;
				layt = (AcadDatabaseServices.LayerTable)trans.GetObject(db.LayerTableId, AcadDatabaseServices.OpenMode.ForRead);
				if (layt.Has(layerName)) // duplicate layer so modify it
				{
					layerId = layt[layerName];
					if (update)
					{
						AcadDatabaseServices.LayerTableRecord lyrtblrec;
						lyrtblrec = (AcadDatabaseServices.LayerTableRecord)trans.GetObject(layerId, AcadDatabaseServices.OpenMode.ForWrite);
						layt.UpgradeOpen();
						lyrtblrec.Color = GetColorId(color);
						lyrtblrec.LinetypeObjectId = GetLTypeId(ltypeName);
						lyrtblrec.IsPlottable = plottable;
						lyrtblrec.Description = description;
						lyrtblrec.IsOff = false;
						lyrtblrec.IsFrozen = false;
						if (!isStyleMode)
						{
							try
							{
								lyrtblrec.PlotStyleName = pStyleName;
							}
							catch{}
						}
					}
					db.Clayer = layerId;
				}
				else
				{
					// Create a new LayerTableRecord class instance
					AcadDatabaseServices.LayerTableRecord lyrtblrec = new AcadDatabaseServices.LayerTableRecord();

					lyrtblrec.Name = layerName;
					lyrtblrec.Color = GetColorId(color);
					lyrtblrec.LinetypeObjectId = GetLTypeId(ltypeName);
					lyrtblrec.IsPlottable = plottable;
					lyrtblrec.Description = description;
					lyrtblrec.IsOff = false;
					lyrtblrec.IsFrozen = false;
					if (!isStyleMode)
					{
						try
						{
							lyrtblrec.PlotStyleName = pStyleName;
						}
						catch{}
					}

					layt.UpgradeOpen();
					layerId = layt.Add(lyrtblrec);
					trans.AddNewlyCreatedDBObject(lyrtblrec, true);
					db.Clayer = layerId;
				}

				trans.Commit();
			}

			return layerId;
		}

		public static string ValidateLayerName(string layerName, bool includeOff, bool includeFrozen)
		{
			string validName = layerName;
			ArrayList layerNames = GetLayerNames(includeOff, includeFrozen);
			if (!layerNames.Contains(layerName))
			{
				if (layerNames.Contains("0") || (layerNames.Count == 0))
					validName = "0";
				else
					validName = (string)layerNames[0];
			}

			return validName;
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

		// Get layer LayerTableRecord Id from name
		public static AcadDatabaseServices.ObjectId GetLayerId(string layerName)
		{
			AcadDatabaseServices.ObjectId layerId;
			AcadDatabaseServices.Database db = AcadServices.Application.DocumentManager.MdiActiveDocument.Database;
			AcadDatabaseServices.Transaction trans;

			using (trans = db.TransactionManager.StartTransaction())
			{
				AcadDatabaseServices.LayerTable layt;
				layt = (AcadDatabaseServices.LayerTable)trans.GetObject(db.LayerTableId, AcadDatabaseServices.OpenMode.ForRead);
				if (layt.Has(layerName)) // duplicate layer name
				{
					layerId = layt[layerName];
				}
				else
				{
					// Create a new LayerTableRecord class instance
					AcadDatabaseServices.LayerTableRecord layer = new AcadDatabaseServices.LayerTableRecord();

					// Layer LayerTableRecord properties
					layer.Name = layerName;

					layt.UpgradeOpen();
					layerId = layt.Add(layer);
					trans.AddNewlyCreatedDBObject(layer, true);
				}

				trans.Commit();
			}

			return layerId;
		}

		// get block table record Id
		public static AcadDatabaseServices.ObjectId GetBlockId(string blockName)
		{
			AcadDatabaseServices.ObjectId blockId = new AcadDatabaseServices.ObjectId();

			AcadDatabaseServices.Database db = AcadServices.Application.DocumentManager.MdiActiveDocument.Database;
			AcadDatabaseServices.Transaction trans;

			using (trans = db.TransactionManager.StartTransaction())
			{
				AcadDatabaseServices.BlockTable blkt;
				blkt = (AcadDatabaseServices.BlockTable)trans.GetObject(db.BlockTableId, AcadDatabaseServices.OpenMode.ForRead);
				if (blkt.Has(blockName)) // block exists
				{
					blockId = blkt[blockName];
				}

				trans.Abort();
			}

			return blockId;
		}

		// get LinetypeTableRecord Id; by default it is loaded from SM template file, 
		// otherwise from the AutoCAD line type template, otherwise continuous; 
		public static AcadDatabaseServices.ObjectId GetLTypeId(string ltypeName)
		{
			AcadDatabaseServices.ObjectId ltypeId = new AcadDatabaseServices.ObjectId();
			AcadEditorInput.Editor ed = AcadServices.Application.DocumentManager.MdiActiveDocument.Editor;
			AcadDatabaseServices.Database db = AcadServices.Application.DocumentManager.MdiActiveDocument.Database;
			AcadDatabaseServices.Transaction trans;

			using (trans = db.TransactionManager.StartTransaction())
			{
				AcadDatabaseServices.LinetypeTable lint;
				lint = (AcadDatabaseServices.LinetypeTable)trans.GetObject(db.LinetypeTableId, AcadDatabaseServices.OpenMode.ForWrite);
				if (lint.Has(ltypeName)) // duplicate line type name
				{
					ltypeId = lint[ltypeName];
				}
				else
				{
					string sAcadLinFile = "ACAD.LIN";
					string sSMLinFile = SMDefaults.SMTemplatePath + "\\SMART.LIN";

					try
					{
						db.LoadLineTypeFile(ltypeName, sSMLinFile);
						if (lint.Has(ltypeName)) //
						{
							ltypeId = lint[ltypeName];
						}
					}
					catch
					{
						try
						{
							db.LoadLineTypeFile(ltypeName, sAcadLinFile);
							if (lint.Has(ltypeName)) //
							{
								ltypeId = lint[ltypeName];
							}
						}
						catch
						{
							ed.WriteMessage("\nLinetype: " + ltypeName + " not found. Linetype set to CONTINUOUS. ");
							ltypeId = lint["CONTINUOUS"];
						}
					}
				}

				trans.Commit();
			}

			return ltypeId;
		}

		public static AcadColors.Color GetColorId(short color)
		{
			AcadColors.Color mygray = AcadColors.Color.FromColorIndex(AcadColors.ColorMethod.ByAci, color);
			return mygray;
		}

		public static AcadDatabaseServices.ObjectId SMCLayer = AcadDatabaseServices.ObjectId.Null;
		//************ context save and resture
		public static void SMGetVar()
		{
            AcadDatabaseServices.Database db = AcadServices.Application.DocumentManager.MdiActiveDocument.Database;
            SMCLayer = db.Clayer;
		}
		public static void SMSetVar()
		{
            AcadDatabaseServices.Database db = AcadServices.Application.DocumentManager.MdiActiveDocument.Database;
            if (SMCLayer != AcadDatabaseServices.ObjectId.Null)
            {
                db.Clayer = SMCLayer;
            }
            SMCLayer = AcadDatabaseServices.ObjectId.Null;
		}

		public static AcadServices.IConfigurationSection RegistryGlobal(string subsection)
		{
			AcadServices.UserConfigurationManager cfgmgr = AcadServices.Application.UserConfigurationManager;
			AcadServices.IConfigurationSection appcfg = cfgmgr.OpenGlobalSection();

			if (subsection == "")
				return appcfg;

			if (appcfg.ContainsSubsection(subsection))
			{
				return appcfg.OpenSubsection(subsection);
			}
			else
			{
				return appcfg.CreateSubsection(subsection);
			}
		}

		// Set application environment variable with validation; val is the default value
		public static string SMSetEnv(string key, string val, string valid)
		{
			bool isOk = true;
			string sValue;
			AcadServices.IConfigurationSection confsect = SMTools.RegistryGlobal(SMDefaults.SMProfKeyName);
			object retval = confsect.ReadProperty(key, val);

			if (retval is string)
			{
				sValue = (string)retval;
			}
			else
			{
				sValue = retval.ToString();
			}

			if (valid != null)
			{
				isOk = valid.Contains(sValue);
			}
			if (isOk)
			{
				confsect.WriteProperty(key, sValue);
				return sValue;
			}
			else
			{
				confsect.WriteProperty(key, val);
				return val;
			}
		}
		// Get application environment variable with possible defalut value
		public static string SMGetEnv(string key, string defaultValue)
		{
			string sValue;
			AcadServices.IConfigurationSection confsect = SMTools.RegistryGlobal(SMDefaults.SMProfKeyName);
			object retval = confsect.ReadProperty(key, defaultValue);

			if (retval is string) sValue = (string)retval; else sValue = retval.ToString();

			return sValue;

		}

		// Set drawing variable in named object dictionary (NOD)
		public static void SMSetDwg(string key, string val)
		{
			AcadDatabaseServices.Database db = AcadServices.Application.DocumentManager.MdiActiveDocument.Database;

			using (AcadDatabaseServices.Transaction trans = db.TransactionManager.StartTransaction())
			{
				AcadDatabaseServices.DBDictionary nod = (AcadDatabaseServices.DBDictionary)trans.GetObject(db.NamedObjectsDictionaryId, AcadDatabaseServices.OpenMode.ForRead);
				AcadDatabaseServices.DBDictionary smdict;

				try
				{
					smdict = (AcadDatabaseServices.DBDictionary)trans.GetObject(nod.GetAt(SMDefaults.SMDictKeyName), AcadDatabaseServices.OpenMode.ForWrite);
				}
				catch
				{
					nod.UpgradeOpen();
					smdict = new AcadDatabaseServices.DBDictionary();
					nod.SetAt(SMDefaults.SMDictKeyName, smdict);
					trans.AddNewlyCreatedDBObject(smdict, true);
				}

				try
				{
					AcadDatabaseServices.Xrecord record = (AcadDatabaseServices.Xrecord)trans.GetObject(smdict.GetAt(key), AcadDatabaseServices.OpenMode.ForWrite);
					record.Data = new AcadDatabaseServices.ResultBuffer(new AcadDatabaseServices.TypedValue((int)AcadDatabaseServices.DxfCode.Text, val));
				}
				catch
				{
					AcadDatabaseServices.Xrecord record = new AcadDatabaseServices.Xrecord();
					record.Data = new AcadDatabaseServices.ResultBuffer(new AcadDatabaseServices.TypedValue((int)AcadDatabaseServices.DxfCode.Text, val));
					smdict.SetAt(key, record);
					trans.AddNewlyCreatedDBObject(record, true);
				}

				trans.Commit();
			}
		}

		// Set drawing variable in named object dictionary (NOD)
		public static void SMSetDwg(string key, List<string> val)
		{
			AcadDatabaseServices.Database db = AcadServices.Application.DocumentManager.MdiActiveDocument.Database;
			AcadDatabaseServices.Transaction trans = db.TransactionManager.StartTransaction();
			AcadDatabaseServices.DBDictionary nod, smdict;

			using (trans)
			{
				nod = (AcadDatabaseServices.DBDictionary)trans.GetObject(db.NamedObjectsDictionaryId, AcadDatabaseServices.OpenMode.ForRead);
				try
				{
					smdict = (AcadDatabaseServices.DBDictionary)trans.GetObject(nod.GetAt(SMDefaults.SMDictKeyName), AcadDatabaseServices.OpenMode.ForWrite);
				}
				catch
				{
					nod.UpgradeOpen();
					smdict = new AcadDatabaseServices.DBDictionary();
					nod.SetAt(SMDefaults.SMDictKeyName, smdict);
					trans.AddNewlyCreatedDBObject(smdict, true);
				}
				int leng = val.Count;
				AcadDatabaseServices.Xrecord record;
				AcadDatabaseServices.ResultBuffer rbuf;
				try
				{
					record = (AcadDatabaseServices.Xrecord)trans.GetObject(smdict.GetAt(key), AcadDatabaseServices.OpenMode.ForWrite);
					rbuf = new AcadDatabaseServices.ResultBuffer();
					foreach (string valel in val)
						rbuf.Add(new AcadDatabaseServices.TypedValue((int)AcadDatabaseServices.DxfCode.Text, valel));
					record.Data = rbuf;
				}
				catch
				{
					record = new AcadDatabaseServices.Xrecord();
					rbuf = new AcadDatabaseServices.ResultBuffer();
					foreach (string valel in val)
						rbuf.Add(new AcadDatabaseServices.TypedValue((int)AcadDatabaseServices.DxfCode.Text, valel));
					record.Data = rbuf;
					smdict.SetAt(key, record);
					trans.AddNewlyCreatedDBObject(record, true);
				}
				trans.Commit();
			}
		}

		// Get drawing variable in named object dictionary (NOD)
		public static string SMGetDwg(string key, string val)
		{
			string sValue = val;
			AcadDatabaseServices.Database db = AcadServices.Application.DocumentManager.MdiActiveDocument.Database;

			using (AcadDatabaseServices.Transaction trans = db.TransactionManager.StartTransaction())
			{
				AcadDatabaseServices.DBDictionary nod = (AcadDatabaseServices.DBDictionary)trans.GetObject(db.NamedObjectsDictionaryId, AcadDatabaseServices.OpenMode.ForWrite);

				// dictionary exists?
				try
				{
					AcadDatabaseServices.DBDictionary smdict = (AcadDatabaseServices.DBDictionary)trans.GetObject(nod.GetAt(SMDefaults.SMDictKeyName), AcadDatabaseServices.OpenMode.ForRead);

					try
					{
						AcadDatabaseServices.Xrecord record = (AcadDatabaseServices.Xrecord)trans.GetObject(smdict.GetAt(key), AcadDatabaseServices.OpenMode.ForRead);

						AcadDatabaseServices.TypedValue[] values = record.Data.AsArray();
						sValue = (string)values[0].Value;
					}
					catch
					{
					}

				}
				catch
				{
				}

				trans.Abort();
			}

			return sValue;
		}

		// Get drawing variable in named object dictionary (NOD)
		public static List<string> SMGetDwg(string key, List<string> val)
		{
			AcadDatabaseServices.Database db = AcadServices.Application.DocumentManager.MdiActiveDocument.Database;
			List<string> sValue = new List<string>();


			using (AcadDatabaseServices.Transaction trans = db.TransactionManager.StartTransaction())
			{
				AcadDatabaseServices.DBDictionary nod = (AcadDatabaseServices.DBDictionary)trans.GetObject(db.NamedObjectsDictionaryId, AcadDatabaseServices.OpenMode.ForWrite);

				// dictionary exists?
				try
				{
					AcadDatabaseServices.DBDictionary smdict = (AcadDatabaseServices.DBDictionary)trans.GetObject(nod.GetAt(SMDefaults.SMDictKeyName), AcadDatabaseServices.OpenMode.ForRead);

					try
					{
						AcadDatabaseServices.Xrecord record = (AcadDatabaseServices.Xrecord)trans.GetObject(smdict.GetAt(key), AcadDatabaseServices.OpenMode.ForRead);

						AcadDatabaseServices.TypedValue[] values = record.Data.AsArray();
						for (int i = 0; i != values.Length; i++)
						{
							string val1 = (string)values[i].Value;
							sValue.Add(val1);
						}
					}
					catch
					{
						trans.Abort();
						return val;
					}

				}
				catch
				{
					trans.Abort();
					return val;
				}

				trans.Abort();
			}

			return sValue;
		}

		[System.Runtime.InteropServices.DllImport("acad.exe", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint = "acedFindFile")]
		private static extern int acedFindFile(string fileName, System.Text.StringBuilder result);

		// Find file in AutoCAD search path
		public static string FindFile(string fileName)
		{
			StringBuilder result = new StringBuilder(maxResultLength);
			int findCode = acedFindFile(fileName, result);

			if (result.Length > 0)
			{
				return result.ToString();
			}
			else
			{
				throw new System.IO.FileNotFoundException(
					"File not found in the current directory, the current drawing file directory, the AutoCAD search path, in the AutoCAD installation directory, or in the specified location (if it was specified).",
					fileName);
			}
		}


		// Find file in drawing directory and relative paths
		public static string FindFileR(string fileName)
		{
			if (fileName.Contains(@".\"))
			{
				string dir = AcadServices.Application.DocumentManager.MdiActiveDocument.Database.Filename;
				System.IO.Directory.SetCurrentDirectory(System.IO.Path.GetDirectoryName(dir));
				fileName = System.IO.Path.GetFullPath(fileName);
			}
			// just look in where it says...

			if (!System.IO.File.Exists(fileName))
				return "";
			return fileName;
		}

		// find relative path from basePath:string to realtiveTo:string 
		public static string RelativePath(string basePath, string relativeTo)
		{
			// split relative to path into path elements
			string[] b_path = basePath.Split('\\');
			string[] r_path = relativeTo.Split('\\');

			int pathLength = (b_path.Length < r_path.Length) ? b_path.Length : r_path.Length;
			int conCommon = -1;
			for (int i = 0; i < pathLength; i++)
			{
				if (b_path[i].ToUpper() == r_path[i].ToUpper())
					conCommon = i;
				else
					break;
			}

			// no common path; so just return relative to path
			if (conCommon == -1)
			{
				return relativeTo;
			}

			// start building the new relative path
			StringBuilder ret = new StringBuilder();

			for (int i = conCommon + 1; i < b_path.Length; i++)
			{
				if (b_path[i].Length > 0) ret.Append(@"..\");
			}

			if (conCommon == -1 || conCommon + 1 == r_path.Length) // same directory
			{
				ret.Append(".");
			}

			for (int i = conCommon + 1; i < r_path.Length - 1; i++)
			{
				ret.Append(r_path[i] + @"\");
			}

			// rest
			if (conCommon != -1 && conCommon + 1 != r_path.Length) // not same directory
			{
				ret.Append(r_path[r_path.Length - 1]);
			}

			return ret.ToString();
		}

		// startup AutoCAD object...
		public static AcadInterop.AcadApplication GetOrCreateAcadInstance()
		{
			AcadInterop.AcadApplication acadApp = null;
			try
			{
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

		// Erase an Autodesk.AutoCAD.DatabaseServices.ObjectId wrapper
		public static bool SMErase(AcadDatabaseServices.ObjectId objId)
		{
			AcadDatabaseServices.Database db = AcadDatabaseServices.HostApplicationServices.WorkingDatabase;
			AcadDatabaseServices.Transaction trans = db.TransactionManager.StartTransaction();
			bool ret = false;

			using (trans)
			{
				try
				{
					AcadDatabaseServices.DBObject obj = trans.GetObject(objId, AcadDatabaseServices.OpenMode.ForWrite);
					obj.Erase();
					obj = null;
					trans.Commit();
					ret = true;
				}
				catch
				{
				}
			}

			return ret;
		}

	}
}
