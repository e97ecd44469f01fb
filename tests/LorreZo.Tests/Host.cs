// The test's AutoCAD: the command line's own dispatcher on a new drawing, with the plug-in loaded
// through the command line's loader, the typed lines as its input and what it writes as its output.
using System;
using System.IO;
using AcadConsole;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorreZo.Tests
{
    /// <summary>
    /// The assembly attribute makes tests run one after another.
    /// </summary>
    public sealed class Host
    {
        public static readonly string Root = FindRoot();
        private readonly StringWriter output = new StringWriter();
        private readonly QueueReader input = new QueueReader();

        public Host(string version = "19.1", bool civil3d = true, bool load = true, string drawing = null)
        {
            CommandLine = new CommandLine(input, output, Version.Parse(version), civil3d, new[] { Path.Combine(Root, "Support") });
            // A GUID in the file name gives every host its own drawing unless one is passed in.
            Document = CommandLine.Open(drawing ?? Path.Combine(Path.GetTempPath(), "lorrezo-test-" + Guid.NewGuid().ToString("N") + ".json"));
            if (load) Loaded = CommandLine.Netload(typeof(QuabeLio.C3DTools.MyPlugin).Assembly);
        }

        public CommandLine CommandLine { get; }
        public Document Document { get; }
        public Database Database => Document.Database;
        public bool Loaded { get; }
        public string Output => output.ToString();

        /// <summary>Types a command followed by the answers to its prompts; returns what it wrote.</summary>
        public string Command(string name, params string[] answers)
        {
            // Output collects everything written since the host started, load messages included,
            // so only the text past this mark belongs to the command.
            int start = output.GetStringBuilder().Length;
            // The answers replace any lines left unread; a prompt past the last answer reads null.
            input.Lines = answers;
            CommandLine.Execute(name);
            return output.ToString().Substring(start);
        }

        public string Lisp(string expression) => CommandLine.Lisp(expression);

        /// <summary>Types the lines the next prompts of a library call read.</summary>
        public void Type(params string[] lines) => input.Lines = lines;

        private static string FindRoot()
        {
            // Walks up from the test binaries' folder to the first folder holding LorreZo.csproj,
            // and throws if no folder on the way has it.
            for (var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "LorreZo.csproj"))) return d.FullName;
            throw new InvalidOperationException("repository root not found");
        }

        private sealed class QueueReader : TextReader
        {
            private int next;
            private string[] lines = new string[0];
            /// <summary>
            /// Setting new lines restarts reading at the first of them.
            /// </summary>
            public string[] Lines { set { lines = value; next = 0; } }
            public override string ReadLine() => next < lines.Length ? lines[next++] : null;
        }
    }
}
