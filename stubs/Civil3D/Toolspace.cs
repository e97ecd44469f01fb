// Stand-in for Civil 3D's Toolspace window (Autodesk.Civil.AeccUiMgd): hidden when the host starts; the host
// command AECCSURVEY shows its survey tab, opening the Toolspace, or hides the tab again.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("AcadConsole")]

namespace Autodesk.Civil.AeccUiMgd
{
    public enum PaletteType { SurveyPalette }

    public class Toolspace
    {
        private static bool visible;
        private static readonly HashSet<PaletteType> palettes = new HashSet<PaletteType>();

        public bool IsVisible => visible;
        public bool PaletteExists(PaletteType paletteType) => palettes.Contains(paletteType);

        internal static void Start()
        {
            visible = false;
            palettes.Clear();
        }

        internal static void ToggleSurvey()
        {
            if (palettes.Remove(PaletteType.SurveyPalette)) return;
            palettes.Add(PaletteType.SurveyPalette);
            visible = true;
        }
    }
}
