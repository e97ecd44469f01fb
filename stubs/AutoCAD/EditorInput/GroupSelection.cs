// Stand-in for the selection AutoCAD's own edit commands make: with PICKSTYLE 1 or 3, picking a member of a
// selectable group picks all its members; the whole set becomes the previous selection.
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class Editor
    {
        internal PromptSelectionResult GetSelectionWithGroups()
        {
            PromptSelectionResult r = GetSelection();
            if (r.Status != PromptStatus.OK || ((short)document.Database.GetVariable("PICKSTYLE") & 1) == 0) return r;
            var ids = r.Value.GetObjectIds().ToList();
            foreach (DBDictionaryEntry e in (DBDictionary)document.Database.GroupDictionaryId.Target)
            {
                ObjectId[] members = ((Group)e.Value.Target).GetAllEntityIds();
                if (((Group)e.Value.Target).selectable && members.Any(ids.Contains)) ids.AddRange(members.Except(ids));
            }
            previous = ids.ToArray();
            return Result(ids);
        }
    }
}
