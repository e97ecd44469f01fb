// Stand-in for AutoCAD's Database: the in-memory drawing. Objects are kept by handle; the symbol tables,
// the named-object dictionary and the header variables are built as a new drawing has them; a drawing
// file is JSON (see DrawingFile).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum FindFileHint { Default = 0, XRefDrawing = 5 }
    public enum DwgVersion { AC1021 = 27, Current = 29 }
    public enum FileOpenMode { OpenForReadAndWriteNoShare = 2, OpenForReadAndAllShare = 3 }

    public partial class Database : IDisposable
    {
        internal readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        internal long nextHandle = 1;
        internal readonly Dictionary<string, ObjectId> roots = new Dictionary<string, ObjectId>();
        internal readonly Dictionary<string, object> variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly TransactionManager transactionManager;

        public Database() : this(true, false) { }

        /// <summary>
        /// noDocument is ignored here; in AutoCAD a false value ties the new database to the
        /// current document.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            transactionManager = new TransactionManager(this);
            foreach (var v in SystemVariables.Defaults) variables[v.Key] = v.Value;
            if (buildDefaultDrawing) BuildDefaultDrawing();
        }

        public TransactionManager TransactionManager => transactionManager;
        private string filename = "";
        /// <summary>The drawing's file; its folder is the drawing's DWGPREFIX, as AutoCAD gives it.</summary>
        public string Filename
        {
            get => filename;
            internal set { filename = value; variables["DWGPREFIX"] = value == "" ? "" : Path.GetDirectoryName(value) + Path.DirectorySeparatorChar; }
        }

        public ObjectId BlockTableId => roots["BlockTable"];
        public ObjectId LayerTableId => roots["LayerTable"];
        public ObjectId TextStyleTableId => roots["TextStyleTable"];
        public ObjectId LinetypeTableId => roots["LinetypeTable"];
        public ObjectId RegAppTableId => roots["RegAppTable"];
        public ObjectId DimStyleTableId => roots["DimStyleTable"];
        public ObjectId NamedObjectsDictionaryId => roots["NamedObjectsDictionary"];
        public ObjectId GroupDictionaryId => NamedDictionary("ACAD_GROUP");
        public ObjectId CurrentSpaceId => BlockTable()[(short)GetVariable("TILEMODE") == 1 ? BlockTableRecord.ModelSpace : BlockTableRecord.PaperSpace];

        /// <summary>Gets the id of an object from its handle; an unknown handle throws, as AutoCAD does.</summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            if (objects.ContainsKey(objHandle.Value)) return new ObjectId(this, objHandle.Value);
            throw new Runtime.Exception(ErrorStatus.KeyNotFound, "Handle " + objHandle + " not found.");
        }

        public bool TryGetObjectId(Handle objHandle, out ObjectId id)
        {
            id = objects.ContainsKey(objHandle.Value) ? new ObjectId(this, objHandle.Value) : ObjectId.Null;
            return !id.IsNull;
        }

        /// <summary>Makes the object resident: gives it a handle and its owner, under the open transaction.</summary>
        internal ObjectId AddObject(DBObject obj, ObjectId owner)
        {
            if (obj.db != null && obj.db != this) throw new Runtime.Exception(ErrorStatus.InvalidInput, "The object belongs to another database.");
            if (obj.db == null)
            {
                obj.db = this;
                obj.handle = nextHandle++;
                obj.openMode = OpenMode.ForWrite;
                objects[obj.handle] = obj;
                transactionManager.TopTransaction?.Appended(obj);
                OnAppended(obj);
            }
            obj.ownerId = owner;
            return obj.ObjectId;
        }

        /// <summary>Adds an object outside of any table or dictionary, as objects the host owns are.</summary>
        public ObjectId AddDBObject(DBObject obj) => AddObject(obj, ObjectId.Null);

        internal void OnAppended(DBObject obj) => ObjectAppended?.Invoke(this, new ObjectEventArgs(obj));
        internal void OnErased(DBObject obj) => ObjectErased?.Invoke(this, new ObjectErasedEventArgs(obj));

        public event ObjectEventHandler ObjectAppended;
        public event ObjectErasedEventHandler ObjectErased;

        internal BlockTable BlockTable() => (BlockTable)BlockTableId.Target;
        internal LayerTable LayerTable() => (LayerTable)LayerTableId.Target;
        internal LinetypeTable LinetypeTable() => (LinetypeTable)LinetypeTableId.Target;
        internal bool HasRegApp(string name) => ((SymbolTable)RegAppTableId.Target).Has(name);
        internal ObjectId NamedDictionary(string name) => ((DBDictionary)NamedObjectsDictionaryId.Target).GetAt(name);

        public object GetVariable(string name)
        {
            if (!variables.TryGetValue(name, out object value)) throw new Runtime.Exception(ErrorStatus.InvalidInput, "Unknown variable " + name);
            return value;
        }

        public void SetVariable(string name, object value)
        {
            if (!variables.TryGetValue(name, out object old)) throw new Runtime.Exception(ErrorStatus.InvalidInput, "Unknown variable " + name);
            variables[name] = old == null || value == null || old.GetType() == value.GetType() ? value : Convert.ChangeType(value, old.GetType());
        }

        private void BuildDefaultDrawing()
        {
            roots["BlockTable"] = AddObject(new BlockTable(), ObjectId.Null);
            roots["LayerTable"] = AddObject(new LayerTable(), ObjectId.Null);
            roots["TextStyleTable"] = AddObject(new TextStyleTable(), ObjectId.Null);
            roots["LinetypeTable"] = AddObject(new LinetypeTable(), ObjectId.Null);
            roots["RegAppTable"] = AddObject(new RegAppTable(), ObjectId.Null);
            roots["DimStyleTable"] = AddObject(new DimStyleTable(), ObjectId.Null);
            roots["UcsTable"] = AddObject(new UcsTable(), ObjectId.Null);
            roots["ViewTable"] = AddObject(new ViewTable(), ObjectId.Null);
            roots["ViewportTable"] = AddObject(new ViewportTable(), ObjectId.Null);
            roots["NamedObjectsDictionary"] = AddObject(new DBDictionary(), ObjectId.Null);

            BlockTable().Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            BlockTable().Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
            foreach (string lt in new[] { "ByBlock", "ByLayer", "Continuous" })
                LinetypeTable().Add(new LinetypeTableRecord { Name = lt });
            LayerTable().Add(new LayerTableRecord { Name = "0" });
            ((SymbolTable)TextStyleTableId.Target).Add(new TextStyleTableRecord { Name = "Standard", FileName = "txt" });
            ((SymbolTable)RegAppTableId.Target).Add(new RegAppTableRecord { Name = "ACAD" });
            ((SymbolTable)DimStyleTableId.Target).Add(new DimStyleTableRecord { Name = "Standard" });
            var nod = (DBDictionary)NamedObjectsDictionaryId.Target;
            nod.SetAt("ACAD_GROUP", new DBDictionary());
            var tableStyles = new DBDictionary();
            nod.SetAt("ACAD_TABLESTYLE", tableStyles);
            tableStyles.SetAt("Standard", new TableStyle());
            foreach (DBObject o in objects.Values) o.openMode = null;
        }

        /// <summary>
        /// The mode, code page flag and password are ignored here; AutoCAD honours each of them
        /// when it reads a drawing.
        /// </summary>
        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password) => ReadDwgFile(fileName, FileShare.Read, allowCPConversion, password);

        /// <summary>
        /// The share argument is ignored, and the file is read whole as the text DrawingFile
        /// parses, not as the DWG format AutoCAD reads.
        /// </summary>
        public void ReadDwgFile(string fileName, FileShare share, bool allowCPConversion, string password)
        {
            if (!File.Exists(fileName)) throw new Runtime.Exception(ErrorStatus.FileNotFound, "File not found: " + fileName);
            DrawingFile.Load(this, File.ReadAllText(fileName));
            Filename = Path.GetFullPath(fileName);
        }

        /// <summary>
        /// Empty here because ReadDwgFile has already read all of the file; in AutoCAD this call
        /// finishes loading the drawing into memory and, when asked, closes the file.
        /// </summary>
        public void CloseInput(bool closeFile) { }

        /// <summary>
        /// The version is ignored and the drawing is written as DrawingFile text, whereas AutoCAD
        /// writes a DWG of the version asked for.
        /// </summary>
        public void SaveAs(string fileName, DwgVersion version)
        {
            File.WriteAllText(fileName, DrawingFile.Save(this));
            Filename = Path.GetFullPath(fileName);
        }

        /// <summary>
        /// Empty in this stub; AutoCAD's Dispose releases the database's native objects.
        /// </summary>
        public void Dispose() { }
    }

    public static partial class HostApplicationServices
    {
        public static Database WorkingDatabase { get; set; }
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);
    public delegate void ObjectErasedEventHandler(object sender, ObjectErasedEventArgs e);

    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(DBObject dbObject) { DBObject = dbObject; }
        public DBObject DBObject { get; }
    }

    public class ObjectErasedEventArgs : ObjectEventArgs
    {
        public ObjectErasedEventArgs(DBObject dbObject) : base(dbObject) { }
    }
}
