using System;
using System.Linq;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using IniTools;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;

namespace VellaVo.ACADTools
{
  /// <summary>
  /// All members are static. Paths are resolved on first read and then cached for the rest of the
  /// session. An empty string in a backing field means the value has not been resolved yet.
  /// </summary>
  public class SMDefaults
  {
    private const string _programVersion = "12.0.17";
    private const string _programName = "LorreZo";
    private const string _helpFile = "LORREZO";         // includes tools for Land + Wetlands
    private const string _copyright = "Sample Engineering Group";
    private const string _copyrightDate = "Copyright © 1989-2014";
    private const string _profileKeyName = "FixedProfile\\LorreZo";
    private const string _dictionaryKeyName = "RAC_DWG_Values";
    private const string _menuGroup = "LorreZo";
     
    private static string _rootPath = "";
    private static string _setupFile = "";
    private static string _templatePath = "";
    

    public static string RootPath  // public get and private set
    { 
      get
      {
        if (_rootPath == "")
        {
          _rootPath = SetRootPath();
        }
        return _rootPath;
      }
    }
    /// <summary>
    /// Root is the folder holding smartsuite.cui, as found on the AutoCAD search path. The trailing
    /// backslash is kept so callers can append file names directly, e.g. RootPath + "RACSETUP.INI".
    /// </summary>
    private static string SetRootPath()
    {
      Database db = AutoCADApplicationManager.WorkingDatabase;
      string hostFull = HostApplicationServices.Current.FindFile("smartsuite.cui", db, FindFileHint.Default);  // full path
      string hostDir = (Path.GetDirectoryName(hostFull) + "\\");
      return _rootPath = hostDir;
    }

    public static string TemplatePath  // public get
    {
      get
      {
        if (_templatePath == "")
        {
          _templatePath = SetTemplatePath();
        }
        return _templatePath;
      }
    }

    /// <summary>
    /// Order: the TemplateFdlr value in the [Program] section of the setup file if it is non-empty,
    /// otherwise RootPath + "TEMPLATE". Any exception while reading falls back to the same default.
    /// Unlike RootPath, no trailing backslash is added.
    /// </summary>
    private static string SetTemplatePath()
    {
      string setupPath = SetupFile;		// full path
      string checkTemplateDir;

      try
      {
        if (File.Exists(setupPath))
        {
          IniFile ini = new IniFile(setupPath);
          checkTemplateDir = ini.IniReadValue("Program", "TemplateFdlr");
          if ("" != checkTemplateDir)
          {
            _templatePath = checkTemplateDir;
          }
          else
          {
            checkTemplateDir = RootPath + "TEMPLATE";
            _templatePath = checkTemplateDir;
          }
        }
        else
        {
          checkTemplateDir = RootPath + "TEMPLATE";
          _templatePath = checkTemplateDir;
        }
      }
      catch
      {
        checkTemplateDir = RootPath + "TEMPLATE";
        _templatePath = checkTemplateDir;
      }
      return _templatePath;
    }

		/// <summary>
		/// Looks in the customization group subfolder first, then falls back to DEFAULT. The
		/// DEFAULT path is returned whether or not that file exists. Example: TemplatePath C:\T,
		/// group G and a.dwt give C:\T\G\a.dwt if present, else C:\T\DEFAULT\a.dwt.
		/// </summary>
		public static string GetTemplateFile(string fileName)
		{
			string Group = SMSetup.GetCustomizationTemplate(true); // Styles and Substrates + Recursive

			string tPath = TemplatePath;

			if (File.Exists(tPath + "\\" + Group + "\\" + fileName))
			{
				return tPath + "\\" + Group + "\\" + fileName;
			}
			// else default
			return tPath + @"\DEFAULT\" + fileName;
		}

    public static string SetupFile   // public get and private set
    {
      get
      {
        if (_setupFile == "")
        {
          _setupFile = SetSetupFile();
        }
        return _setupFile;
      }
    }
    
    /// <summary>
    /// RACSETUP.INI is preferred over SMART.INI. When neither exists, the RACSETUP.INI path is
    /// still returned, so the File.Exists check in SetTemplatePath fails and the template default
    /// is used.
    /// </summary>
    private static string SetSetupFile()
    {
      string curPgmName = RootPath + @"RACSETUP.INI";		// full path
      string oldPgmName = RootPath + @"SMART.INI";			// full path

      try
      {
        if (File.Exists(curPgmName))
        {
          _setupFile = curPgmName;
        }
        else if (File.Exists(oldPgmName))
        {
          _setupFile = oldPgmName;
        }
        else
        {
          _setupFile = curPgmName;   // default but there is no user house cusomization
        }
      }
      catch
      {
        _setupFile = curPgmName;
      }
      return _setupFile;
    }


    /// <summary>
    /// Does nothing when the help file cannot be found.
    /// </summary>
    public static void Help(string topic)
    {
			string helpPath = GetHelpFile();

      if (File.Exists(helpPath))
      {
        Autodesk.AutoCAD.Internal.Forms.HelpProvider helpProvider = new
          Autodesk.AutoCAD.Internal.Forms.HelpProvider();
				helpProvider.HelpFileName = helpPath;
        helpProvider.InvokeHelp(topic);
      }
    }

		// will check if all uses version is current, create a back up if no access and use all users
		public static string GetHelpFile()
		{
			string helpFile1 = RootPath + HelpFile + ".chm";
			string helpFile2 = "";
			string strPath = MakeAllUsers();

			if ("" != strPath)
			{
				helpFile2 = strPath + HelpFile + ".chm";

				// if Date is the same for all users and the current path use all users
				if (SMTools.IsDateEq(helpFile1, helpFile2))
					helpFile1 = helpFile2;
				else
				{
					try
					{
						// File.Copy without overwrite throws when the destination already exists.
						// In that case a copy with a different date is kept, and the root-path
						// file is returned instead.
						File.Copy(helpFile1, helpFile2);
						helpFile1 = helpFile2;
					}
					catch
					{
						// stay with version in path even though not all users is out of date
						// probably fails because lorrezo is running or a network protections
					}
				}
			}

			return helpFile1;
		}

		// This function will determine is the user personal folder has creacted a folder for the program
		// If no folder is not created it will create if access is granted - the program is installed in all users.
		// Else the main path of the program is used.
		public static string MakeAllUsers()
    {
			// Both outcomes return a folder path ending in a backslash, so callers can append a
			// file name.
			string data = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
			string path1 = data + "\\LorreZo";
			DirectoryInfo d = new DirectoryInfo(path1);
			if (!(d.Exists))
			{
				try
				{
					d.Create();				// Access denied From network or Success if loacl installation- admin mode
				}
				catch (System.Exception)
				{
					// No True Admin mode so load from network users files
				}
			}
			if (d.Exists)
				path1 = path1 + "\\";
			else
				path1 = SMDefaults.RootPath;

			return path1;
		}

    public static string MenuGroup    // public get
    {
      get
      {
        return _menuGroup;
      }
    }

    public static string ProfleKeyName   // public get
    {
      get
      {
        return _profileKeyName;
      }
    }

    public static string DictioaryKeyName   // public get
    {
      get
      {
        return _dictionaryKeyName;
      }
    }

    public static string ProgramName   // public get
    {
      get
      {
        return _programName;
      }
    }

    public static string ProgramVersion   // public get
    {
      get
      {
        return _programVersion;
      }
    }

    public static string HelpFile   // public get
    {
      get
      {
        return _helpFile;
      }
    }

    public static string Copyright   // public get
    {
      get
      {
        return _copyright;
      }
    }

    public static string CopyrightDate   // public get
    {
      get
      {
        return _copyrightDate;
      }
    }

    /// <summary>
    /// Not cached: every read runs GetHelpFile again and may attempt the copy.
    /// </summary>
    public static string HelpFileName   // public get
    {
      get
      {
        return GetHelpFile();
      }
    }

  } // end class default

} // end namespace library
