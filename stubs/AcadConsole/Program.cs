// The stand-in of AutoCAD's command line as a program: AcadConsole [drawing] [--plugin dll] [--version 19.1]
// [--civil yes|no] [--support dir;dir]. It opens the drawing, NETLOADs the plug-in, then reads standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace AcadConsole
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string root = RepositoryRoot();
            string drawing = null;
            string plugin = Path.Combine(root, "bin", "Debug", "net48", "LorreZo.dll");
            var version = new Version(19, 1);
            bool civil = true;
            string support = Path.Combine(root, "Support");
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--plugin": plugin = args[++i]; break;
                    case "--version": version = Version.Parse(args[++i].Contains(".") ? args[i] : args[i] + ".0"); break;
                    case "--civil": civil = !new[] { "no", "false", "0" }.Contains(args[++i].ToLowerInvariant()); break;
                    case "--support": support = args[++i]; break;
                    default: drawing = args[i]; break;
                }
            }
            var cl = new CommandLine(Console.In, Console.Out, version, civil, support.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            var doc = cl.Open(drawing);
            Console.Out.Write(string.Format(CultureInfo.InvariantCulture, "AutoCAD {0}{1}: {2}", version, civil ? " with Civil 3D" : "", doc.Name));
            cl.Netload(plugin);
            cl.Run();
            return 0;
        }

        private static string RepositoryRoot()
        {
            for (var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "LorreZo.csproj"))) return d.FullName;
            return Directory.GetCurrentDirectory();
        }
    }
}
