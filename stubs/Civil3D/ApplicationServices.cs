// Stand-in for Civil 3D's Autodesk.Civil.ApplicationServices: the Civil document of the active drawing.
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Civil.ApplicationServices
{
    public static partial class CivilApplication
    {
        public static CivilDocument ActiveDocument => CivilDocument.GetCivilDocument(HostApplicationServices.WorkingDatabase);
    }

    public sealed partial class CivilDocument
    {
        private static readonly ConditionalWeakTable<Database, CivilDocument> documents = new ConditionalWeakTable<Database, CivilDocument>();
        private CivilDocument(Database db) { Database = db; }
        internal Database Database { get; }
        public static CivilDocument GetCivilDocument(Database db) => documents.GetValue(db, d => new CivilDocument(d));
    }
}
