// Stand-in for AutoCAD's Autodesk.AutoCAD.Runtime: the attributes a plug-in marks its commands and LISP
// functions with, IExtensionApplication, and the loaded-module list of the host.
using System;
using System.Collections.Specialized;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [Flags]
    public enum CommandFlags { Modal = 0 }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        /// <summary>
        /// Keeps only the global name and the localized name id. AutoCAD's attribute also exposes
        /// the group name and the flags.
        /// </summary>
        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags)
        {
            GlobalName = globalName; LocalizedNameId = localizedNameId;
        }
        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags,
            Type contextMenuExtensionType, string helpFileName, string helpTopic) : this(groupName, globalName, localizedNameId, flags) { }
        public string GlobalName { get; }
        public string LocalizedNameId { get; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class LispFunctionAttribute : Attribute
    {
        public LispFunctionAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class CommandClassAttribute : Attribute
    {
        public CommandClassAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ExtensionApplicationAttribute : Attribute
    {
        public ExtensionApplicationAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    public enum LispDataType
    {
        Double = 5001, Point2d = 5002, Int16 = 5003, Text = 5005, Point3d = 5009, Int32 = 5010, ListBegin = 5016,
        ListEnd = 5017, DottedPair = 5018, Nil = 5019, T_atom = 5021
    }

    public enum ErrorStatus
    {
        NotApplicable = 3, InvalidInput = 5, KeyNotFound = 42, NullObjectId = 46, WasErased = 52,
        NotOpenForWrite = 57, DuplicateRecordName = 69, FileNotFound = 79, WasOpenedForWrite = 80, NotInDatabase = 291
    }

    /// <summary>
    /// Neither constructor keeps the error status; the first only turns it into the message.
    /// AutoCAD's exception also exposes it as an ErrorStatus property.
    /// </summary>
    public class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus) : base(errorStatus.ToString()) { }
        public Exception(ErrorStatus errorStatus, string message) : base(message) { }
    }

    public static class SystemObjects
    {
        public static DynamicLinker DynamicLinker { get; } = new DynamicLinker();
    }

    /// <summary>The host's list of loaded ObjectARX modules; the command line fills it at start.</summary>
    public sealed class DynamicLinker
    {
        internal readonly StringCollection Modules = new StringCollection();
        public StringCollection GetLoadedModules()
        {
            var copy = new StringCollection();
            foreach (string m in Modules) copy.Add(m);
            return copy;
        }
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>The runtime class of a database object: one instance per managed type.</summary>
    public sealed class RXClass
    {
        private static readonly System.Collections.Generic.Dictionary<Type, RXClass> classes = new System.Collections.Generic.Dictionary<Type, RXClass>();
        private readonly Type type;
        private RXClass(Type type) { this.type = type; }
        /// <summary>
        /// This stub puts AcDb before any managed type's name. AutoCAD gives the registered class
        /// name instead, so DBText, for one, is AcDbText.
        /// </summary>
        public string Name => "AcDb" + type.Name;
        public static RXClass GetClass(Type type)
        {
            lock (classes)
            {
                if (!classes.TryGetValue(type, out RXClass c)) classes[type] = c = new RXClass(type);
                return c;
            }
        }
    }

    public abstract class RXObject
    {
        public static RXClass GetClass(Type type) => RXClass.GetClass(type);
    }
}
