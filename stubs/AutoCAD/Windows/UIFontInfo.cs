// Stand-in for AutoCAD's Autodesk.AutoCAD.Windows.Data.UIFontInfo: the fonts text styles can use, as AutoCAD lists
// them: the .shx fonts on the support path, then the system's TrueType families (System.Drawing).
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.AutoCAD.Windows.Data
{
    public sealed class UIFontInfo
    {
        private UIFontInfo(string name, bool trueType) { Name = name; IsTrueType = trueType; }
        public string Name { get; }
        public bool IsTrueType { get; }
        /// <summary>The font's preview picture; the command line shows none.</summary>
        public System.Windows.Media.ImageSource Image => null;

        public static IEnumerable<UIFontInfo> GetFontInfoCollection() =>
            ApplicationServices.Core.Application.SupportPath.Where(Directory.Exists)
                .SelectMany(d => Directory.GetFiles(d, "*.shx")).Select(f => new UIFontInfo(Path.GetFileNameWithoutExtension(f), false))
                .Concat(System.Drawing.FontFamily.Families.Select(f => new UIFontInfo(f.Name, true))).ToList();
    }
}
