// Stand-in for AutoCAD's Autodesk.AutoCAD.ApplicationServices: the application, its documents and their
// events. The host's settings (version, Civil 3D, support path, the command line's input and output) are
// set by the command line program (stubs/AcadConsole).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static partial class Application
    {
        internal static Version HostVersion = new Version(19, 1);
        internal static TextReader In = TextReader.Null;
        internal static TextWriter Out = TextWriter.Null;
        internal static readonly List<string> SupportPath = new List<string>();
        internal static readonly DocumentCollection documents = new DocumentCollection();

        public static Version Version => HostVersion;
        public static DocumentCollection DocumentManager => documents;

        public static object GetSystemVariable(string name) => Database().GetVariable(name);
        public static void SetSystemVariable(string name, object value) => Database().SetVariable(name, value);

        private static Database Database() =>
            documents.MdiActiveDocument?.Database ?? throw new Runtime.Exception(ErrorStatus.NotApplicable, "No drawing is open.");

        /// <summary>
        /// Writes the message to the command line's output, whereas AutoCAD shows a modal alert box
        /// and waits for it to be closed.
        /// </summary>
        public static void ShowAlertDialog(string message) => Out.Write("\n[Alert] " + message + "\n");
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
        public static object GetSystemVariable(string name) => Core.Application.GetSystemVariable(name);
        public static void SetSystemVariable(string name, object value) => Core.Application.SetSystemVariable(name, value);
        public static void ShowAlertDialog(string message) => Core.Application.ShowAlertDialog(message);
    }

    public partial class DocumentCollection : IEnumerable
    {
        private readonly List<Document> documents = new List<Document>();
        private Document active;

        public Document MdiActiveDocument
        {
            get => active;
            set
            {
                active = value;
                HostApplicationServices.WorkingDatabase = value?.Database;
                if (value != null) DocumentBecameCurrent?.Invoke(this, new DocumentCollectionEventArgs());
            }
        }
        public IEnumerator GetEnumerator() => documents.ToList().GetEnumerator();

        /// <summary>Opens a drawing file, makes it the active document and returns it.</summary>
        public Document Open(string fileName, bool forReadOnly)
        {
            var db = new Database(false, false);
            db.ReadDwgFile(fileName, FileShare.Read, true, "");
            return AddDocument(new Document(db, Path.GetFullPath(fileName), forReadOnly));
        }

        /// <summary>A new drawing; the command line gives it the file name it will be saved under.</summary>
        internal Document New(string fileName)
        {
            var db = new Database(true, false) { Filename = fileName == null ? "" : Path.GetFullPath(fileName) };
            // Every new drawing without a file name is Drawing1.dwg in this stub, whereas AutoCAD
            // numbers them Drawing1, Drawing2 and so on.
            return AddDocument(new Document(db, fileName == null ? "Drawing1.dwg" : Path.GetFullPath(fileName), false));
        }

        private Document AddDocument(Document doc)
        {
            documents.Add(doc);
            MdiActiveDocument = doc;
            return doc;
        }

        internal void Close(Document doc)
        {
            doc.RaiseBeginClose();
            documents.Remove(doc);
            if (active == doc) MdiActiveDocument = documents.LastOrDefault();
        }

        public event DocumentCollectionEventHandler DocumentBecameCurrent;
    }

    public partial class Document
    {
        internal Document(Database db, string name, bool readOnly)
        {
            Database = db;
            Name = name;
            IsReadOnly = readOnly;
            Editor = new Editor(this);
        }

        public Database Database { get; }
        public string Name { get; }
        public bool IsReadOnly { get; }
        public Editor Editor { get; }
        public DatabaseServices.TransactionManager TransactionManager => Database.TransactionManager;
        public string CommandInProgress { get; internal set; } = "";

        internal void RaiseCommandWillStart(string name) => CommandWillStart?.Invoke(this, new CommandEventArgs(name));
        internal void RaiseCommandEnded(string name) => CommandEnded?.Invoke(this, new CommandEventArgs(name));
        internal void RaiseBeginClose() => BeginDocumentClose?.Invoke(this, new DocumentBeginCloseEventArgs());

        public event CommandEventHandler CommandWillStart;
        public event CommandEventHandler CommandEnded;
        /// <summary>
        /// Nothing in this stub raises CommandCancelled, which AutoCAD raises when a command is
        /// cancelled.
        /// </summary>
        public event CommandEventHandler CommandCancelled;
        public event DocumentBeginCloseEventHandler BeginDocumentClose;
    }

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);
    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);
    public delegate void DocumentBeginCloseEventHandler(object sender, DocumentBeginCloseEventArgs e);

    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(string globalCommandName) { GlobalCommandName = globalCommandName; }
        public string GlobalCommandName { get; }
    }

    public class DocumentCollectionEventArgs : EventArgs { }
    public class DocumentBeginCloseEventArgs : EventArgs { }
}
