/*
 * Gives lazy access to the Civil 3D COM application, its active document and its land database.
 * AeccApp creates and initialises the application object once, from the host returned by
 * SMTools.AcadApp, and caches it. AeccDoc and AeccDb are derived from it on every read.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Internal;

using Autodesk.AECC.Interop.UiLand;
using Autodesk.AECC.Interop.Land;

using C = Autodesk.AECC.Interop.UiLand;
using Microsoft.Win32;

namespace LorreZo
{
	public sealed class C3DTools
	{
   	 	public const string m_sSitelessName = "*Siteless*";
   
   	 	private C.IAeccApplication aeccApp = null;

	    public C.IAeccApplication AeccApp
	    {
	        get
            	{
            	// When SMTools.AcadApp gives null, the field stays null and the next read tries
            	// again.
            	if (aeccApp == null)
            	{
					IAcadApplication acadApp = SMTools.AcadApp;
					if (acadApp != null)
					{
					     // The host is made visible before the Civil 3D object is created, and
					     // that object is then initialised with the host.
					     acadApp.Visible = true;
					     aeccApp = new C.AeccApplicationClass();
					     aeccApp.Init((IAcadApplication) acadApp);
					}
            	}
            	return aeccApp;
            }
    	}
    	
    	public C.IAeccDocument AeccDoc
		{
			get  {return (C.IAeccDocument)AeccApp.ActiveDocument;}
		}
    	
    	public Autodesk.AECC.Interop.Land.IAeccDatabase AeccDb
		{
			get  {return (Autodesk.AECC.Interop.Land.IAeccDatabase)AeccDoc.Database;}
		}
    
    	
	}

}
