// Stand-in for AutoCAD's own edit commands MOVE, COPY and ERASE at the command line: the objects are picked by
// handle (with the other members of their groups, as PICKSTYLE selects them), a displacement is given as a base
// point and a second point. COPY makes one copy of each object (as with COPYMODE 1) in the object's own space,
// with its attributes; a group whose members are all copied is copied as an unnamed group of the copies.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace AcadConsole
{
    public partial class CommandLine
    {
        private void AddEditCommands()
        {
            hostCommands["MOVE"] = d => Edit(d, true, Move);
            hostCommands["COPY"] = d => Edit(d, true, Copy);
            hostCommands["ERASE"] = d => Edit(d, false, (tr, ids, m) => { foreach (ObjectId id in ids) tr.GetObject(id, OpenMode.ForWrite).Erase(); });
        }

        private static void Edit(Document doc, bool displace, Action<Transaction, ObjectId[], Matrix3d> edit)
        {
            PromptSelectionResult sel = doc.Editor.GetSelectionWithGroups();
            if (sel.Status != PromptStatus.OK) return;
            Matrix3d m = Matrix3d.Identity;
            if (displace)
            {
                PromptPointResult from = doc.Editor.GetPoint("\nSpecify base point: ");
                if (from.Status != PromptStatus.OK) return;
                PromptPointResult to = doc.Editor.GetPoint("\nSpecify second point: ");
                if (to.Status != PromptStatus.OK) return;
                m = Matrix3d.Displacement(to.Value - from.Value);
            }
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                edit(tr, sel.Value.GetObjectIds(), m);
                tr.Commit();
            }
        }

        /// <summary>Moves each object; a block reference's attributes move with it.</summary>
        private static void Move(Transaction tr, ObjectId[] ids, Matrix3d m)
        {
            foreach (ObjectId id in ids)
            {
                var e = (Entity)tr.GetObject(id, OpenMode.ForWrite);
                e.TransformBy(m);
                if (e is BlockReference br) foreach (ObjectId a in br.AttributeCollection) ((Entity)tr.GetObject(a, OpenMode.ForWrite)).TransformBy(m);
            }
        }

        private static void Copy(Transaction tr, ObjectId[] ids, Matrix3d m)
        {
            var copies = new Dictionary<ObjectId, ObjectId>();
            foreach (ObjectId id in ids)
            {
                var e = (Entity)tr.GetObject(id, OpenMode.ForRead);
                Entity copy = e.GetTransformedCopy(m);
                if (copy is BlockReference br) br.attributes.Clear();
                copies[id] = ((BlockTableRecord)tr.GetObject(e.OwnerId, OpenMode.ForWrite)).AppendEntity(copy);
                tr.AddNewlyCreatedDBObject(copy, true);
                if (e is BlockReference source)
                    foreach (ObjectId a in source.AttributeCollection) ((BlockReference)copy).AttributeCollection.AppendAttribute((AttributeReference)((Entity)tr.GetObject(a, OpenMode.ForRead)).GetTransformedCopy(m));
            }
            var groups = (DBDictionary)tr.GetObject(tr.TransactionManager.db.GroupDictionaryId, OpenMode.ForWrite);
            foreach (DBDictionaryEntry entry in groups)
            {
                var group = (Group)tr.GetObject(entry.Value, OpenMode.ForRead);
                ObjectId[] members = group.GetAllEntityIds();
                if (members.Length == 0 || !members.All(copies.ContainsKey)) continue;
                var copy = new Group(group.Description, group.selectable);
                groups.SetAt("*", copy);
                tr.AddNewlyCreatedDBObject(copy, true);
                copy.Append(new ObjectIdCollection(members.Select(i => copies[i]).ToArray()));
            }
        }
    }
}
