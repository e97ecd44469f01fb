/*
 * Carries one layer's settings as a plain record and hands layer creation to
 * LorreZo.SMTools.SMLayer, returning that call's ObjectId unchanged.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;

namespace VellaVo.ACADTools
{
    /// <summary>
    /// Layers: a record of the template's layer database, and layer creation (LorreZo.SMTools.SMLayer)
    /// </summary>
    public class SMLayers
    {
        public class Layer
        {
            public int Number;
            public string Description, Linetype, Lineweight, LinetypeComment, PlotStyleName;
            public Color Color;
            public bool Plot;

            /// <summary>
            /// The arguments come in a different order from the field declarations: color is third,
            /// lineweight (kept as text) fifth and plot sixth.
            /// </summary>
            public Layer(int number, string description, Color color, string linetype, string lineweight, bool plot, string linetypeComment, string plotStyleName)
            {
                Number = number; Description = description; Color = color; Linetype = linetype;
                Lineweight = lineweight; Plot = plot; LinetypeComment = linetypeComment; PlotStyleName = plotStyleName;
            }
        }

        /// <summary>
        /// Here the color is a short index rather than the Color that Layer holds; every argument
        /// is passed on in the same order it arrives.
        /// </summary>
        public static ObjectId smLayer(string layerName, short color, string ltypeName, bool plottable, string lineweight, string pStyleName, string description, bool update) =>
            LorreZo.SMTools.SMLayer(layerName, color, ltypeName, plottable, lineweight, pStyleName, description, update);
    }
}
