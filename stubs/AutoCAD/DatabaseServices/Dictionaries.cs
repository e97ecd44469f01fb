// Stand-in for AutoCAD's DBDictionary and Xrecord: named objects kept in order, keys without regard to
// case, as AutoCAD's are.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        internal List<DBDictionaryEntry> entries = new List<DBDictionaryEntry>();

        private int IndexOf(string key) => entries.FindIndex(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase) && !e.Value.IsErased);

        public bool Contains(string key) => IndexOf(key) >= 0;

        public ObjectId GetAt(string key)
        {
            int i = IndexOf(key);
            if (i < 0) throw new Runtime.Exception(ErrorStatus.KeyNotFound, key + " not found.");
            return entries[i].Value;
        }

        public ObjectId SetAt(string key, DBObject value)
        {
            if (db != null) AssertWriteEnabled();
            ObjectId id = db.AddObject(value, ObjectId);
            if (key == "*") for (int n = 1; Contains(key = "*A" + n); n++) { }
            int i = IndexOf(key);
            if (i >= 0)
            {
                if (entries[i].Value != id) { ((DBObject)entries[i].Value.Target).erased = true; }
                entries[i] = new DBDictionaryEntry(entries[i].Key, id);
            }
            else entries.Add(new DBDictionaryEntry(key, id));
            return id;
        }

        public string NameAt(ObjectId id) => entries.First(e => e.Value == id).Key;

        public IEnumerator<DBDictionaryEntry> GetEnumerator() => entries.Where(e => !e.Value.IsErased).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
    }

    public partial class Xrecord : DBObject
    {
        internal ResultBuffer data;
        public ResultBuffer Data
        {
            get => data == null ? null : new ResultBuffer(data.AsArray());
            set => Set(ref data, value == null ? null : new ResultBuffer(value.AsArray().Select(TypedValue.Stored).ToArray()));
        }
    }
}
