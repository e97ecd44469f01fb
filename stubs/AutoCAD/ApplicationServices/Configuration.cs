// Stand-in for AutoCAD's user configuration (UserConfigurationManager): the sections and properties AutoCAD
// keeps in the user's registry profile, kept here while the command line runs.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        public static UserConfigurationManager UserConfigurationManager { get; } = new UserConfigurationManager();
    }

    public sealed partial class UserConfigurationManager
    {
        private readonly IConfigurationSection global = new ConfigurationSection();
        internal UserConfigurationManager() { }
        public IConfigurationSection OpenGlobalSection() => global;
    }

    public partial interface IConfigurationSection
    {
        bool ContainsSubsection(string name);
        bool Contains(string name);
        IConfigurationSection OpenSubsection(string name);
        IConfigurationSection CreateSubsection(string name);
        object ReadProperty(string name, object defaultValue);
        void WriteProperty(string name, object value);
    }

    /// <summary>A section: named subsections and named values, names without regard to case as in the registry.</summary>
    internal sealed class ConfigurationSection : IConfigurationSection
    {
        private readonly Dictionary<string, ConfigurationSection> sections = new Dictionary<string, ConfigurationSection>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public bool ContainsSubsection(string name) => sections.ContainsKey(name);
        public bool Contains(string name) => properties.ContainsKey(name);
        public IConfigurationSection OpenSubsection(string name) =>
            sections.TryGetValue(name, out ConfigurationSection s) ? s : throw new Runtime.Exception(Runtime.ErrorStatus.KeyNotFound, name + " not found.");
        public IConfigurationSection CreateSubsection(string name) => ContainsSubsection(name) ? sections[name] : sections[name] = new ConfigurationSection();
        public object ReadProperty(string name, object defaultValue) => properties.TryGetValue(name, out object v) ? v : defaultValue;
        public void WriteProperty(string name, object value) => properties[name] = value;
    }
}
