/*
 * Finds and creates Civil 3D surface styles by name in the active document. GetStyleId walks the
 * document's surface style collection, and Exists is a boolean wrapper around it. CreateDefault
 * adds a new style with visible plan contours, yellow for major and green for minor. It does not
 * check for an existing style itself, so a caller can use Exists first.
 */
using System.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Colors;

using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.Civil.Land;
using Autodesk.Civil.Land.DatabaseServices;
using VellaVo.C3DTools;


namespace LorreZo
{
    public class SurfaceStyleManager
    {
        public static bool Exists(string styleName)
        {
            // A style counts as present when GetStyleId finds a match, that is, when it returns
            // anything other than ObjectId.Null.
            return GetStyleId(styleName) != ObjectId.Null;
        }

        /// <summary>
        /// A linear scan with a case-sensitive, ordinal name comparison, so "Contours" does not
        /// match "contours". It returns the first match, or ObjectId.Null when the collection has
        /// no match.
        /// </summary>
        public static ObjectId GetStyleId(string styleName)
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tsact = db.TransactionManager.StartTransaction())
            {
                Autodesk.Civil.ApplicationServices.CivilDocument doc = CivilApplicationManager.ActiveCivilDocument;
                
                Autodesk.Civil.Land.DatabaseServices.Styles.SurfaceStyleCollection surfaceStyleCollection = doc.Styles.SurfaceStyles;

                foreach (ObjectId styleId in surfaceStyleCollection)
                {
                    Autodesk.Civil.Land.DatabaseServices.Styles.SurfaceStyle surfaceStyle =
                        styleId.GetObject(OpenMode.ForRead) as Autodesk.Civil.Land.DatabaseServices.Styles.SurfaceStyle;

                    if (styleName == surfaceStyle.Name)
                    {
                        // The style was only opened for read. The transaction is committed before
                        // returning from inside the loop, and it is aborted when nothing matched.
                        tsact.Commit();

                        return styleId;
                    }
                }
                tsact.Abort();
            }
            return ObjectId.Null;
        }

        public static void CreateDefault(string styleName)
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tsact = db.TransactionManager.StartTransaction())
            {
                Autodesk.Civil.ApplicationServices.CivilDocument doc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;

                Autodesk.Civil.Land.DatabaseServices.Styles.SurfaceStyleCollection surfaceStyleCollection = doc.Styles.SurfaceStyles;

                // Adds a new style entry under the given name and opens it for write, so its
                // display settings can be changed in this transaction.
                ObjectId styleId = surfaceStyleCollection.Add(styleName);

                Autodesk.Civil.Land.DatabaseServices.Styles.SurfaceStyle surfaceStyle =
                    styleId.GetObject(OpenMode.ForWrite) as Autodesk.Civil.Land.DatabaseServices.Styles.SurfaceStyle;

                Autodesk.Civil.DatabaseServices.Styles.DisplayStyle majorDisplayStyle = 
                    surfaceStyle.GetDisplayStylePlan(
                    Autodesk.Civil.Land.DatabaseServices.Styles.SurfaceDisplayStyleType.MajorContour);

                majorDisplayStyle.Visible = true;
                majorDisplayStyle.Color = Autodesk.AutoCAD.Colors.Color.FromRgb(255, 255, 0);
                // The intervals are in drawing elevation units: a base interval of 5.0 and a major
                // contour interval of 20.0. The minor contour interval is not set here.
                surfaceStyle.ContourStyle.BaseElevationInterval = 5.0;
                surfaceStyle.ContourStyle.MajorContourInterval = 20.0;

                Autodesk.Civil.DatabaseServices.Styles.DisplayStyle minorDisplayStyle =
                    surfaceStyle.GetDisplayStylePlan(
                    Autodesk.Civil.Land.DatabaseServices.Styles.SurfaceDisplayStyleType.MinorContour);

                minorDisplayStyle.Visible = true;
                minorDisplayStyle.Color = Autodesk.AutoCAD.Colors.Color.FromRgb(0, 255, 0);
    
                    
         
                // Without this commit, the new style and all of its display settings are discarded
                // when the transaction is disposed.
                tsact.Commit();
            }
        }
    }

    public partial class CommandTest
    {
    }
}
