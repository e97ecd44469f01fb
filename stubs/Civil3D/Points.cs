// Stand-in for Civil 3D's COGO points, point groups and point description keys
// (Autodesk.Civil.DatabaseServices): points found by number among the drawing's objects, their labels,
// and description keys applied to a point's raw description.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.ApplicationServices;

namespace Autodesk.Civil.DatabaseServices
{
    public sealed class CogoPoint : Entity
    {
        internal Point3d labelLocation;
        public uint PointNumber { get; set; }
        public Point3d Location { get; set; }
        public string RawDescription { get; set; } = "";
        public string FullDescription { get; set; } = "";

        public Point3d LabelLocation { get => labelLocation; set => Set(ref labelLocation, value); }
        public void ResetLabelLocation() => LabelLocation = Location;

        /// <summary>Gives the point the full description and layer of the first description key whose code matches
        /// the first word of its raw description: $* is the raw description, $0..$9 its words.</summary>
        public void ApplyDescriptionKeys()
        {
            AssertWriteEnabled();
            string[] words = RawDescription.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            PointDescriptionKey key = db.objects.Values.OfType<PointDescriptionKey>().Where(k => !k.IsErased).OrderBy(k => k.handle)
                .FirstOrDefault(k => words.Length > 0 && k.Matches(words[0]));
            if (key == null) return;
            FullDescription = Regex.Replace(key.Format.Replace("$*", RawDescription), @"\$(\d)", m => int.Parse(m.Groups[1].Value) < words.Length ? words[int.Parse(m.Groups[1].Value)] : "");
            if (!string.IsNullOrEmpty(key.Layer)) Layer = key.Layer;
        }
    }

    /// <summary>A description key: a code with wildcards (* any text, ? one character, # a digit, @ a letter), the
    /// full description's format and the layer of the points it matches.</summary>
    public sealed class PointDescriptionKey : DBObject
    {
        public string Code { get; set; } = "";
        public string Format { get; set; } = "$*";
        public string Layer { get; set; } = "";

        internal bool Matches(string word) =>
            Regex.IsMatch(word, "^" + Regex.Escape(Code).Replace(@"\*", ".*").Replace(@"\?", ".").Replace("#", @"\d").Replace("@", "[A-Za-z]") + "$", RegexOptions.IgnoreCase);
    }

    public sealed class CogoPointCollection
    {
        private readonly Database db;
        internal CogoPointCollection(Database db) { this.db = db; }

        private CogoPoint Find(uint number) => db.objects.Values.OfType<CogoPoint>().FirstOrDefault(p => !p.IsErased && p.PointNumber == number);
        public bool Contains(uint pointNumber) => Find(pointNumber) != null;
        public ObjectId GetPointByPointNumber(uint pointNumber) =>
            Find(pointNumber)?.ObjectId ?? throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound, "Point number " + pointNumber + " not found.");
    }

    public sealed class PointGroup : DBObject
    {
        internal string name = "";
        public string Name { get => name; set => Set(ref name, value); }
    }

    /// <summary>The drawing's point groups; the draw order is kept in the drawing, groups not in it follow in the order they were made.</summary>
    public sealed class PointGroupCollection
    {
        private readonly CivilDocument doc;
        internal PointGroupCollection(CivilDocument doc) { this.doc = doc; }

        private IEnumerable<PointGroup> Groups => doc.Database.objects.Values.OfType<PointGroup>().Where(g => !g.IsErased).OrderBy(g => g.handle);
        public bool Contains(string name) => Groups.Any(g => g.Name == name);

        public ObjectIdCollection DrawOrder
        {
            get
            {
                List<ObjectId> groups = Groups.Select(g => g.ObjectId).ToList();
                return new ObjectIdCollection(doc.Data.pointGroupOrder.Where(groups.Contains).Concat(groups.Where(g => !doc.Data.pointGroupOrder.Contains(g))).ToArray());
            }
            set => doc.Data.pointGroupOrder = value.Cast<ObjectId>().ToList();
        }
    }
}
