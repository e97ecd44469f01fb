// Stand-in for AutoCAD's file search (HostApplicationServices.Current.FindFile: the drawing's folder, the
// current folder, then the support path the command line was started with) and for loading a linetype
// from a .LIN file ("*NAME,description" then its pattern line).
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public static partial class HostApplicationServices
    {
        public static Services Current { get; } = new Services();

        /// <summary>The host's services to drawings.</summary>
        public sealed class Services
        {
            internal Services() { }

            /// <summary>The full path of the file; a file found nowhere throws, as AutoCAD does.</summary>
            public string FindFile(string fileName, Database database, FindFileHint hint)
            {
                string name = fileName.Replace('\\', Path.DirectorySeparatorChar);
                var folders = new[] { database == null || database.Filename == "" ? null : Path.GetDirectoryName(database.Filename), Directory.GetCurrentDirectory() }
                    .Concat(ApplicationServices.Core.Application.SupportPath);
                foreach (string folder in folders.Where(f => f != null))
                {
                    string path = Path.Combine(folder, name);
                    if (File.Exists(path)) return Path.GetFullPath(path);
                }
                throw new Runtime.Exception(ErrorStatus.FileNotFound, fileName + " not found.");
            }
        }
    }

    public partial class Database
    {
        /// <summary>Adds the linetype the file defines under that name; the file is looked for as FindFile does.</summary>
        public void LoadLineTypeFile(string ltName, string filename)
        {
            string[] lines = File.ReadAllLines(HostApplicationServices.Current.FindFile(filename, this, FindFileHint.Default));
            string[] head = lines.Where(l => l.StartsWith("*")).Select(l => l.Substring(1).Split(new[] { ',' }, 2))
                .FirstOrDefault(h => string.Equals(h[0].Trim(), ltName, StringComparison.OrdinalIgnoreCase));
            if (head == null) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "Linetype " + ltName + " not found in " + filename + ".");
            AddRecord(LinetypeTable(), new LinetypeTableRecord { Name = head[0].Trim(), Comments = head.Length > 1 ? head[1].Trim() : "" });
        }
    }
}
