/*
 * Collects the names of the TIN surfaces in the active Civil 3D drawing into a local list, reading
 * each surface inside one transaction and skipping any object that will not open as a TinSurface.
 * A helper class creates a Civil 3D COM application object on first use from SMTools.AcadApp and
 * reaches the active document and its database through chained properties.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime;
using Microsoft.Win32;
using Autodesk.AECC.Interop.Land;
using Autodesk.AECC.Interop.UiLand;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Runtime;

[assembly: CommandClass(typeof(LorreZo.CommandTest))]
namespace LorreZo
{
  public partial class CommandTest
  {
    [CommandMethod("BigList")]
    public void aplaceoffun()
    {
      List<string> AllSurfaceNames = new List<string>();
      Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
      Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
      Autodesk.Civil.ApplicationServices.CivilDocument civilDoc = 
          Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
      Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection surfaces = civilDoc.GetSurfaceIds();
      // With no surfaces, no transaction is started.
      if (surfaces.Count > 0)
      {
        using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = db.TransactionManager.StartTransaction())
        {
          foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId objId in surfaces)
          {
            try
            {
              // The cast throws for any surface that is not a TinSurface, and the empty catch lets
              // the loop go on to the next id.
              Autodesk.Civil.Land.DatabaseServices.TinSurface surface =
                (Autodesk.Civil.Land.DatabaseServices.TinSurface)trans.GetObject(objId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
              AllSurfaceNames.Add(surface.Name);
            }
            catch
            {
            }
          }
          // Objects were only opened for reading, so committing changes nothing in the drawing.
          trans.Commit();
        }
      }
    }
  }

  public sealed class C3DTools
  {
    private Autodesk.AECC.Interop.UiLand.IAeccApplication aeccApp = null;

    public const string m_sSitelessName = "*Siteless*";

    public Autodesk.AECC.Interop.UiLand.IAeccApplication AeccApp
    {
      get
      {
        // If SMTools.AcadApp is null, aeccApp stays null and creation is tried again on the next
        // access.
        if (aeccApp == null)
        {
          Autodesk.AutoCAD.Interop.IAcadApplication acadApp = SMTools.AcadApp;
          if (acadApp != null)
          {
            acadApp.Visible = true;
            aeccApp = new Autodesk.AECC.Interop.UiLand.AeccApplicationClass();
            // Init binds the COM object to the running AutoCAD instance before its ActiveDocument
            // is read.
            aeccApp.Init((Autodesk.AutoCAD.Interop.IAcadApplication)acadApp);
          }
        }
        return aeccApp;
      }
    }
    public Autodesk.AECC.Interop.UiLand.IAeccDocument AeccDoc
    {
      get
      {
        // This throws a NullReferenceException when AeccApp could not be created.
        return (Autodesk.AECC.Interop.UiLand.IAeccDocument)AeccApp.ActiveDocument;
      }
    }
    public Autodesk.AECC.Interop.Land.IAeccDatabase AeccDb
    {
      get
      {
        return (Autodesk.AECC.Interop.Land.IAeccDatabase)AeccDoc.Database;
      }
    }
  }
}
