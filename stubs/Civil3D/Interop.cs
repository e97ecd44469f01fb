// Stand-in for Civil 3D's COM interop over the same drawing: the Land application (Autodesk.AECC.Interop.UiLand),
// started on the AutoCAD application, with the active drawing's document and Land database
// (Autodesk.AECC.Interop.Land: its surfaces and surface styles); and the Survey application
// (Autodesk.AECC.Interop.UiSurvey), which AutoCAD's GetInterfaceObject starts by its ProgID, with the survey
// projects kept in the drawing (Autodesk.AECC.Interop.Survey): their networks, and the control and non-control
// points of each network. A project is open only while the command line that opened it runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.AECC.Interop.Land;
using Autodesk.AECC.Interop.Survey;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Interop;
using Autodesk.Civil.Land.DatabaseServices;
using Autodesk.Civil.Land.DatabaseServices.Styles;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AECC.Interop.UiLand
{
    public interface IAeccApplication
    {
        void Init(IAcadApplication pApp);
        object ActiveDocument { get; }
    }

    public class AeccApplicationClass : IAeccApplication
    {
        private IAcadApplication acad;
        public void Init(IAcadApplication pApp) => acad = pApp;
        public object ActiveDocument => acad == null ? throw new COMException("The application is not initialized.") : new AeccDocument(AcadApp.DocumentManager.MdiActiveDocument.Database);
    }

    public interface IAeccDocument
    {
        object Database { get; }
    }

    public class AeccDocument : IAeccDocument
    {
        private readonly Database db;
        internal AeccDocument(Database db) { this.db = db; }
        public object Database => new AeccDatabase(db);
    }
}

namespace Autodesk.AECC.Interop.Land
{
    public interface IAeccDatabase
    {
        IEnumerable<AeccSurface> Surfaces { get; }
        IEnumerable<AeccSurfaceStyle> SurfaceStyles { get; }
    }

    public class AeccDatabase : IAeccDatabase
    {
        private readonly Database db;
        internal AeccDatabase(Database db) { this.db = db; }
        /// <summary>
        /// Each read builds a new list of the drawing's unerased surfaces in handle order. Civil
        /// 3D's COM database returns an AeccSurfaces collection object instead.
        /// </summary>
        public IEnumerable<AeccSurface> Surfaces => db.objects.Values.OfType<Surface>().Where(s => !s.IsErased).OrderBy(s => s.handle).Select(s => new AeccSurface(s)).ToList();
        public IEnumerable<AeccSurfaceStyle> SurfaceStyles => db.objects.Values.OfType<SurfaceStyle>().Where(s => !s.IsErased).OrderBy(s => s.handle).Select(s => new AeccSurfaceStyle(s)).ToList();
    }

    public class AeccSurface
    {
        private readonly Surface surface;
        internal AeccSurface(Surface surface) { this.surface = surface; }
        public string Name => surface.Name;
    }

    public class AeccSurfaceStyle
    {
        private readonly SurfaceStyle style;
        internal AeccSurfaceStyle(SurfaceStyle style) { this.style = style; }
        public string Name => style.Name;
    }
}

namespace Autodesk.AECC.Interop.UiSurvey
{
    [ProgId("AeccXUiSurvey.AeccSurveyApplication.9.0")]
    public class AeccSurveyApplication
    {
        internal AeccSurveyApplication(IAcadApplication acad) { }
        public object ActiveDocument => new AeccSurveyDocument(AcadApp.DocumentManager.MdiActiveDocument.Database);
    }

    public class AeccSurveyDocument
    {
        private readonly Database db;
        internal AeccSurveyDocument(Database db) { this.db = db; }
        public IEnumerable<AeccSurveyProject> Projects => db.objects.Values.OfType<AeccSurveyProject>().Where(p => !p.IsErased).OrderBy(p => p.handle).ToList();
    }
}

namespace Autodesk.AECC.Interop.Survey
{
    /// <summary>A survey project of the drawing: its networks, readable once the project is open.</summary>
    public class AeccSurveyProject : DBObject
    {
        [NonSerialized] private bool open;
        internal List<AeccSurveyNetwork> networks = new List<AeccSurveyNetwork>();
        public string Name { get; set; } = "";
        public void Open() => open = true;
        public AeccSurveyNetworks Networks => open ? new AeccSurveyNetworks(networks) : throw new COMException("The survey project " + Name + " is not open.");

        private IEnumerable<int> Numbers(bool control) => Networks.Cast<AeccSurveyNetwork>().SelectMany(n => control ? n.ControlPoints.Numbers : n.NonControlPoints.Numbers);
        public bool IsPointReadable(int number) => Numbers(true).Concat(Numbers(false)).Contains(number);
        public AeccSurveyPoint GetPointByNumber(int number) =>
            IsPointReadable(number) ? new AeccSurveyPoint(Numbers(true).Contains(number)) : throw new COMException("Survey point " + number + " not found.");
    }

    public class AeccSurveyPoint
    {
        /// <summary>
        /// This stub's survey point carries only the control flag. Civil 3D's survey point also
        /// reports its number, coordinates and description.
        /// </summary>
        internal AeccSurveyPoint(bool control) { IsControlPoint = control; }
        public bool IsControlPoint { get; }
    }

    public class AeccSurveyNetworks : IEnumerable
    {
        private readonly List<AeccSurveyNetwork> items;
        internal AeccSurveyNetworks(List<AeccSurveyNetwork> items) { this.items = items; }
        public IEnumerator GetEnumerator() => items.GetEnumerator();

        public AeccSurveyNetwork Add(string name) => items.Added(new AeccSurveyNetwork { Name = name });
    }

    public class AeccSurveyNetwork
    {
        public string Name { get; set; } = "";
        public AeccSurveyControlPoints ControlPoints { get; private set; } = new AeccSurveyControlPoints();
        public AeccSurveyNonControlPoints NonControlPoints { get; private set; } = new AeccSurveyNonControlPoints();
    }

    public interface IAeccSurveyControlPoint { int PointNumber { get; } }
    public interface IAeccSurveyNonControlPoint { int PointNumber { get; } }
    public interface IAeccSurveyControlPoints : IEnumerable { }
    public interface IAeccSurveyNonControlPoints : IEnumerable { }

    public class AeccSurveyControlPoint : IAeccSurveyControlPoint { public int PointNumber { get; set; } }
    public class AeccSurveyNonControlPoint : IAeccSurveyNonControlPoint { public int PointNumber { get; set; } }

    public class AeccSurveyControlPoints : IAeccSurveyControlPoints
    {
        internal List<AeccSurveyControlPoint> items = new List<AeccSurveyControlPoint>();
        internal IEnumerable<int> Numbers => items.Select(p => p.PointNumber);
        public IEnumerator GetEnumerator() => items.GetEnumerator();
        public void Add(int pointNumber) => items.Add(new AeccSurveyControlPoint { PointNumber = pointNumber });
    }

    public class AeccSurveyNonControlPoints : IAeccSurveyNonControlPoints
    {
        internal List<AeccSurveyNonControlPoint> items = new List<AeccSurveyNonControlPoint>();
        internal IEnumerable<int> Numbers => items.Select(p => p.PointNumber);
        public IEnumerator GetEnumerator() => items.GetEnumerator();
        public void Add(int pointNumber) => items.Add(new AeccSurveyNonControlPoint { PointNumber = pointNumber });
    }
}
