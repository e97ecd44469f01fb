/*
 * Locates the program's support files. The root is the folder holding smart.cui on the host's
 * search path, and the settings file is RACSETUP.INI there, or SMART.INI when only that exists.
 * The template folder comes from the INI key Program/TemplateFdlr, or defaults to TEMPLATE under
 * the root. SMTemplateFile and SMBlock resolve file names against the template chosen in the
 * drawing setting "Template". Each path getter recomputes its value on every read and stores it in
 * the matching static field, and the other properties return fixed strings.
 */
using System.IO;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using INITools;



namespace LorreZo
{
	public class SMDefaults
	{
		private const string smProgVers = "8.3.7";
		private const string smProgHelp = "SMART";
		private const string smCopyRght = "LorreZo, Inc.";
		private const string smProfKeyName = "FixedProfiles\\LorreZo";
		private const string smdictKeyName = "RAC_DWG_Values";
		private const string smMnuGrp = "LorreZo";


		private static string smRootPath = "";
		private static string smSetFile = SMRootPath + "RACSETUP.INI"; 
		private static string smTemplatePath = SMRootPath + "TEMPLATE";
	
		public static string SMRootPath
		{
			get  
			{
				// The trailing backslash lets callers append a file name directly, e.g. root +
				// "RACSETUP.INI".
				Database d = HostApplicationServices.WorkingDatabase;
				string aBase = HostApplicationServices.Current.FindFile("smart.cui", d, FindFileHint.Default);
				string fname = Path.GetDirectoryName(aBase) + "\\";
				return smRootPath = fname;
			}
		}

		/// <summary>
		/// Returns &lt;template folder&gt;\&lt;drawing template&gt;\fileName when that file exists,
		/// else the same name under the Default subfolder without checking it; the drawing setting
		/// defaults to "Default".
		/// </summary>
		public static string SMTemplateFile(string fileName)
		{
			string template = SMTools.SMGetDwg("Template", "Default");
			string temp = SMTemplatePath;
			
			if (File.Exists(temp + "\\" + template + "\\" + fileName)) return temp + "\\" + template + "\\" + fileName;
			else return temp + "\\Default\\" + fileName;
		}

		/// <summary>
		/// Returns a path without extension, or the bare block name when the block is already
		/// defined or no file is found. The transaction only reads the block table and is disposed,
		/// not committed.
		/// </summary>
		public static string SMBlock(string fileName)
		{
			Database db = HostApplicationServices.WorkingDatabase;
			Transaction tr = db.TransactionManager.StartTransaction();

			Document acDoc = Application.DocumentManager.MdiActiveDocument;
			Editor ed = acDoc.Editor;
			
			// Get the block table from the drawing
			BlockTable bt = (BlockTable) tr.GetObject(db.BlockTableId, OpenMode.ForWrite, false);
			
			string blockName = Path.GetFileNameWithoutExtension(fileName);
			string dirname = Path.GetDirectoryName(fileName) + "\\";
			
			// A name with no folder gives "\" here; clearing it makes the local lookup use the
			// bare block name.
			if (dirname == "\\") dirname = "";

			string dwg = "";
			
			try 
			{
				
				if (bt.Has(blockName)) 			// already in drawing
				 	fileName = blockName;
				else
				{
					// A failed search is caught so the lookup goes on through the other folders.
					try{ dwg = HostApplicationServices.Current.FindFile(blockName + ".dwg", db, FindFileHint.Default);}	// search support path
					catch{ dwg = "";}
					
					string templateFdlr = SMTemplatePath;
					string template;
					// With no template folder, the search order is the root SYM folder, then the
					// given folder, then the support-path hit.
					if (templateFdlr == "")
					{
						 if (File.Exists(SMRootPath + "SYM\\" + blockName + ".dwg")) fileName = SMRootPath + "SYM\\" + blockName;
						 else if (File.Exists(dirname + blockName + ".dwg")) fileName = dirname + blockName;
						 else if (File.Exists(dwg)) fileName = Path.GetDirectoryName(dwg) + "\\" + Path.GetFileNameWithoutExtension(dwg);
						 else fileName = blockName;
					}
					else
					{
						template = SMTools.SMGetDwg("Template", "");
						string temp = templateFdlr + "\\" + template + "\\" + blockName + ".dwg";
	
						// With no drawing template set, the root SYM path is returned unchecked.
						// Otherwise the template folder is tried first, then the same order as
						// above.
						if (template == "") fileName = SMRootPath + "SYM\\" + blockName;
						else if(File.Exists(temp))  fileName = templateFdlr + "\\" + template + "\\" + blockName;
						else if (File.Exists(SMRootPath + "SYM\\" + blockName + ".dwg")) fileName = SMRootPath + "SYM\\" + blockName;
						else if (File.Exists(dirname + blockName + ".dwg")) fileName = dirname + blockName;
						else if (File.Exists(dwg)) fileName = Path.GetDirectoryName(dwg) + "\\" + Path.GetFileNameWithoutExtension(dwg);
						else fileName = blockName;	 
					}
				}
				
			}
			finally 
			{
				tr.Dispose();
			}
			return fileName;
		}	
		
		/// <summary>
		/// Prefers RACSETUP.INI, then SMART.INI; when neither exists, or the check throws, the
		/// RACSETUP.INI path is returned anyway.
		/// </summary>
		public static string SMSetFile
		{
			get 
			{
				string aBase = SMRootPath + "RACSETUP.INI";
				string def = SMRootPath + "SMART.INI";

				try
				{
					if (File.Exists(aBase))
					{
						smSetFile = aBase;
					}
					else if (File.Exists(def))
					{
						smSetFile = def;
					}
					else
					{
						smSetFile = aBase;
					}
				}
				catch
				{
					smSetFile = aBase;
				}
				return smSetFile;
			}
		}
		
		public static string SMTemplatePath
		{
			get 
			{
				string setFile = SMSetFile;
				string temp;
				
				try
				{
					// A non-empty TemplateFdlr value in the INI replaces the default TEMPLATE
					// folder; an empty value, a missing file or an exception falls back to that
					// default.
					if (File.Exists(setFile)) 
					{
		
						INIFile rtsFile = new INIFile(setFile);
						temp = rtsFile.IniReadValue("Program", "TemplateFdlr");

	 					if ("" != temp) 
	 					{
							smTemplatePath = temp;
	 					}
	 					else
	 					{
							smTemplatePath = SMRootPath + "TEMPLATE";
	 					}
					}
					else
					{
						temp = SMRootPath + "TEMPLATE";
						smTemplatePath = temp;
					}
                }
   				catch 
   				{
					temp = SMRootPath + "TEMPLATE";
					smTemplatePath = temp;
	 			}

				return smTemplatePath;
			}
		}

		public static string SMMnuGrp
		{
			get  {return smMnuGrp;}
		}

		public static string SMProfKeyName
		{
			get  {return smProfKeyName;}
		}

		public static string SMDictKeyName
		{
			get  {return smdictKeyName;}
		}

		public static string SMProgVers
		{
			get  {return smProgVers;}
		}

		public static string SMProgHelp
		{
			get  {return smProgHelp;}
		}

		public static string SMCopyRght
		{
			get  {return smCopyRght;}
		}
		
	}
    	
}
