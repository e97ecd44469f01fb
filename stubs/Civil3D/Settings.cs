// Stand-in for Civil 3D's drawing settings (Autodesk.Civil.Settings: abbreviations, object layers) and for
// the Civil document's drawing-wide data: settings, COGO points, point groups and their draw order. The
// data is kept in the drawing as one object, so that a drawing file carries it.
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.Settings;

namespace Autodesk.Civil
{
    public enum ObjectLayerModifierType { None = 0, Suffix = 2 }
}

namespace Autodesk.Civil.Settings
{
    public enum SettingsObjectLayerType { Pipe = 0 }

    public sealed class SettingsRoot
    {
        internal SettingsRoot(SettingsDrawing drawing) { DrawingSettings = drawing; }
        public SettingsDrawing DrawingSettings { get; }
    }

    public sealed class SettingsDrawing
    {
        public SettingsAbbreviation AbbreviationsSettings { get; private set; } = new SettingsAbbreviation();
        public SettingsObjectLayers ObjectLayerSettings { get; private set; } = new SettingsObjectLayers();
    }

    public sealed class SettingsAbbreviation
    {
        public SettingsAbbreviationGeneral GeneralText { get; private set; } = new SettingsAbbreviationGeneral();
    }

    public sealed class SettingsAbbreviationGeneral
    {
        public string Left { get; set; } = "LT";
        public string Right { get; set; } = "RT";
    }

    public sealed class SettingsObjectLayers
    {
        internal Dictionary<SettingsObjectLayerType, SettingsObjectLayer> layers = new Dictionary<SettingsObjectLayerType, SettingsObjectLayer>();

        public SettingsObjectLayer GetObjectLayerSetting(SettingsObjectLayerType settingsType)
        {
            if (!layers.TryGetValue(settingsType, out SettingsObjectLayer s)) layers[settingsType] = s = new SettingsObjectLayer();
            return s;
        }
    }

    /// <summary>The layer new objects of one type go on: a name, with a prefix or suffix modifier.</summary>
    public sealed class SettingsObjectLayer
    {
        public string LayerName { get; set; } = "0";
        public bool Locked { get; set; }
        public ObjectLayerModifierType Modifier { get; set; }
        public string ModifierValue { get; set; } = "";
    }
}

namespace Autodesk.Civil.ApplicationServices
{
    /// <summary>The Civil document's data in the drawing: its settings and the draw order of its point groups.</summary>
    internal sealed class CivilDrawingData : DBObject
    {
        internal SettingsDrawing settings = new SettingsDrawing();
        internal List<ObjectId> pointGroupOrder = new List<ObjectId>();
    }

    public sealed partial class CivilDocument
    {
        internal CivilDrawingData Data =>
            Database.objects.Values.OfType<CivilDrawingData>().FirstOrDefault() ?? (CivilDrawingData)Database.AddDBObject(new CivilDrawingData()).Target;

        public SettingsRoot Settings => new SettingsRoot(Data.settings);
        public CogoPointCollection CogoPoints => new CogoPointCollection(Database);
        public PointGroupCollection PointGroups => new PointGroupCollection(this);
    }
}

namespace Autodesk.Civil.Runtime { internal static class NamespacePlaceholder { } }
