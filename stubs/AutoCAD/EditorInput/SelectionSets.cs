// Stand-in for AutoCAD's selection sets: a selection prompt reads the entities' handles from one line (space between
// them) and keeps only those the filter passes; it becomes the previous selection. Nothing is picked before a command
// at the command line, so the implied (pickfirst) selection is empty; the last entity is the newest one in the current space. Object snaps (NEAR, END, MID,
// CEN) go to the point of the drawing's curves nearest the given one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class Editor
    {
        private ObjectId[] previous = new ObjectId[0];

        private static PromptSelectionResult Result(IEnumerable<ObjectId> ids)
        {
            var live = ids.Where(id => id.IsValid && !id.IsErased).ToList();
            return new PromptSelectionResult(live.Count > 0 ? PromptStatus.OK : PromptStatus.Error, new SelectionSet(live));
        }

        public PromptSelectionResult SelectImplied() => Result(new ObjectId[0]);
        public PromptSelectionResult SelectPrevious() => Result(previous);

        public PromptSelectionResult SelectLast()
        {
            var space = (BlockTableRecord)document.Database.CurrentSpaceId.Target;
            return Result(space.entities.Where(id => !id.IsErased).OrderBy(id => id.handle).Reverse().Take(1));
        }

        public PromptSelectionResult GetSelection() => GetSelection(new SelectionFilter(new TypedValue[0]));
        public PromptSelectionResult GetSelection(SelectionFilter filter)
        {
            string a = Ask("\nSelect objects: ");
            if (a == null || a == "^C") return new PromptSelectionResult(PromptStatus.Cancel, new SelectionSet(new List<ObjectId>()));
            var ids = new List<ObjectId>();
            foreach (string h in a.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                if (long.TryParse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long v) && document.Database.TryGetObjectId(new Handle(v), out ObjectId id)
                    && !id.IsErased && id.Target is Entity e && filter.values.All(c => Passes(e, c)) && !ids.Contains(id))
                    ids.Add(id);
            PromptSelectionResult r = Result(ids);
            if (r.Status == PromptStatus.OK) previous = ids.ToArray();
            return r;
        }

        public Point3d Snap(string snapMode, Point3d input)
        {
            var candidates = new List<Point3d>();
            foreach (Curve c in document.Database.objects.Values.OfType<Curve>().Where(c => !c.erased && c.ownerId.IsValid && ((BlockTableRecord)c.ownerId.Target).IsLayout))
                foreach (string mode in snapMode.ToUpperInvariant().Split(','))
                {
                    if (mode == "NEAR") candidates.Add(c.GetClosestPointTo(input, false));
                    if (mode == "END") { candidates.Add(c.StartPoint); candidates.Add(c.EndPoint); }
                    if (mode == "MID") candidates.Add(c.GetPointAtDist(c.Length / 2));
                    if (mode == "CEN" && (c is Arc || c is Circle)) candidates.Add(c is Arc a ? a.Center : ((Circle)c).Center);
                }
            return candidates.Count == 0 ? input : candidates.OrderBy(p => p.DistanceTo(input)).First();
        }
    }
}
