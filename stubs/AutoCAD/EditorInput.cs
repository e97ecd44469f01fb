// Stand-in for AutoCAD's Autodesk.AutoCAD.EditorInput: the editor writes to the command line and takes
// each prompt's answer from the next line the user types: an entity by its handle (a picked point may follow
// it), a point as x,y[,z], a number, a keyword, an empty line for Enter, ^C to cancel.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Host = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { Cancel = -5002, None = 5000, Error = -5001, Keyword = -5005, OK = 5100 }

    public partial class Editor
    {
        private readonly Document document;
        internal Editor(Document document) { this.document = document; }

        public void WriteMessage(string message, params object[] parameter) =>
            Host.Out.Write(parameter == null || parameter.Length == 0 ? message : string.Format(message, parameter));

        /// <summary>Shows the prompt and reads the user's answer; null when the input has ended.</summary>
        internal static string Ask(string prompt)
        {
            Host.Out.Write(prompt);
            string line = Host.In.ReadLine();
            Host.Out.WriteLine(line ?? "");
            return line?.Trim();
        }

        /// <summary>The common part of every prompt: cancel, Enter, keywords; null when the answer is left to the caller.</summary>
        private static PromptResult Common(PromptOptions o, string answer, bool enterIsNone)
        {
            if (answer == null || answer == "^C") return new PromptResult(PromptStatus.Cancel, "");
            if (answer.Length == 0)
            {
                if (o.Keywords.Default != null) return new PromptResult(PromptStatus.Keyword, o.Keywords.Default);
                if (o.AllowNone || enterIsNone) return new PromptResult(PromptStatus.None, "");
            }
            string kw = o.Keywords.Match(answer);
            if (kw != null) return new PromptResult(PromptStatus.Keyword, kw);
            return null;
        }

        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                string a = Ask(options.FullMessage);
                PromptResult c = Common(options, a, false);
                if (c != null) return new PromptEntityResult(c.Status, c.StringResult, ObjectId.Null);
                if (a.Length == 0) return new PromptEntityResult(PromptStatus.Error, "", ObjectId.Null);
                Database db = document.Database;
                if (long.TryParse(a.Split(' ')[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long h)
                    && db.TryGetObjectId(new Handle(h), out ObjectId id) && !id.IsErased && id.Target is Entity)
                {
                    if (options.allowed.Count > 0 && !options.allowed.Any(t => t.Key.IsInstanceOfType(id.Target) && (t.Value || t.Key == id.Target.GetType())))
                    {
                        WriteMessage(options.RejectMessage ?? "\nInvalid selection.");
                        continue;
                    }
                    return new PromptEntityResult(PromptStatus.OK, "", id);
                }
                WriteMessage("\n*Invalid selection*");
            }
        }

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));
        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            while (true)
            {
                string a = Ask(options.FullMessage);
                PromptResult c = Common(options, a, false);
                if (c != null) return new PromptPointResult(c.Status, c.StringResult, Point3d.Origin);
                if (a.Length > 0 && TryPoint(a, out Point3d p)) return new PromptPointResult(PromptStatus.OK, "", p);
                WriteMessage("\nInvalid point.");
            }
        }

        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            while (true)
            {
                PromptResult c = Common(options, Ask(options.FullMessage), false);
                if (c != null) return c.Status == PromptStatus.Keyword ? new PromptResult(PromptStatus.OK, c.StringResult) : c;
                WriteMessage("\nInvalid option keyword.");
            }
        }

        public PromptDoubleResult GetDouble(PromptDoubleOptions options) => GetNumber(options, options.DefaultValue, options.UseDefaultValue);
        /// <summary>
        /// The distance is only taken as a typed number here. In AutoCAD's GetDistance the user can
        /// also pick points and get the distance between them. This stub reads neither BasePoint
        /// nor UseBasePoint.
        /// </summary>
        public PromptDoubleResult GetDistance(PromptDistanceOptions options) => GetNumber(options, options.DefaultValue, options.UseDefaultValue);

        private PromptDoubleResult GetNumber(PromptNumericalOptions options, double defaultValue, bool useDefault)
        {
            while (true)
            {
                string a = Ask(options.FullMessage);
                if (a != null && a.Length == 0 && useDefault) return new PromptDoubleResult(PromptStatus.OK, "", defaultValue);
                PromptResult c = Common(options, a, false);
                if (c != null) return new PromptDoubleResult(c.Status, c.StringResult, 0);
                if (a.Length > 0 && double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out double v))
                {
                    if (!options.AllowNegative && v < 0) WriteMessage("\nValue must be positive.");
                    else if (!options.AllowZero && v == 0) WriteMessage("\nValue must be nonzero.");
                    else return new PromptDoubleResult(PromptStatus.OK, "", v);
                }
                else WriteMessage("\nRequires numeric value.");
            }
        }

        internal static bool TryPoint(string text, out Point3d p)
        {
            p = Point3d.Origin;
            string[] xyz = text.Split(',');
            if (xyz.Length < 2 || xyz.Length > 3) return false;
            var v = new double[3];
            for (int i = 0; i < xyz.Length; i++)
                if (!double.TryParse(xyz[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v[i])) return false;
            p = new Point3d(v);
            return true;
        }

        /// <summary>
        /// Regen has an empty body in this stub and redraws nothing, unlike AutoCAD's Editor.Regen,
        /// which regenerates the drawing display.
        /// </summary>
        public void Regen() { }
    }

    public partial class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult) { Status = status; StringResult = stringResult; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
    }

    public sealed class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus s, string text, ObjectId id) : base(s, text) { ObjectId = id; }
        public ObjectId ObjectId { get; }
    }

    public sealed class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus s, string text, Point3d value) : base(s, text) { Value = value; }
        public Point3d Value { get; }
    }

    public sealed class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus s, string text, double value) : base(s, text) { Value = value; }
        public double Value { get; }
    }

    public sealed class Keyword
    {
        internal Keyword(string global, string local, string display) { GlobalName = global; LocalName = local; DisplayName = display; }
        public string GlobalName { get; }
        public string LocalName { get; }
        public string DisplayName { get; }
    }

    public sealed class KeywordCollection : IEnumerable
    {
        private readonly List<Keyword> keywords = new List<Keyword>();
        public string Default { get; set; }
        public void Add(string globalName) => Add(globalName, globalName, globalName);
        public void Add(string globalName, string localName) => Add(globalName, localName, localName);
        /// <summary>A keyword is one word: a name with a space is refused.</summary>
        public void Add(string globalName, string localName, string displayName)
        {
            if (globalName.Contains(" ") || localName.Contains(" ")) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput);
            keywords.Add(new Keyword(globalName, localName, displayName));
        }
        public IEnumerator GetEnumerator() => keywords.GetEnumerator();

        public string GetDisplayString(bool showNoDefault) =>
            keywords.Count == 0 ? "" : " [" + string.Join("/", keywords.Select(k => k.DisplayName)) + "]";

        /// <summary>The keyword the answer names: its whole name, its capital letters, or a prefix only it has.</summary>
        internal string Match(string answer)
        {
            Keyword k0 = keywords.FirstOrDefault(k => string.Equals(k.LocalName, answer, StringComparison.OrdinalIgnoreCase) || string.Equals(k.GlobalName, answer, StringComparison.OrdinalIgnoreCase))
                ?? keywords.FirstOrDefault(k => { string caps = new string(k.LocalName.Where(char.IsUpper).ToArray()); return caps.Length > 0 && string.Equals(caps, answer, StringComparison.OrdinalIgnoreCase); });
            if (k0 != null) return k0.GlobalName;
            var prefixed = keywords.Where(k => k.LocalName.StartsWith(answer, StringComparison.OrdinalIgnoreCase)).ToList();
            return prefixed.Count == 1 ? prefixed[0].GlobalName : null;
        }
    }

    public abstract partial class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public bool AppendKeywordsToMessage { get; set; } = true;
        public bool AllowNone { get; set; }

        public void SetMessageAndKeywords(string messageAndKeywords, string globalKeywords)
        {
            int open = messageAndKeywords.IndexOf('['), close = messageAndKeywords.IndexOf(']');
            Message = messageAndKeywords;
            AppendKeywordsToMessage = false;
            string[] globals = globalKeywords.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string[] locals = open >= 0 && close > open ? messageAndKeywords.Substring(open + 1, close - open - 1).Split('/') : globals;
            for (int i = 0; i < globals.Length; i++) Keywords.Add(globals[i], i < locals.Length ? locals[i] : globals[i]);
        }

        protected virtual string DefaultText => null;
        internal string FullMessage
        {
            get
            {
                string m = Message ?? "";
                bool colon = m.TrimEnd().EndsWith(":");
                if (colon) m = m.TrimEnd().TrimEnd(':');
                if (AppendKeywordsToMessage) m += Keywords.GetDisplayString(true);
                if (DefaultText != null) m += " <" + DefaultText + ">";
                else if (Keywords.Default != null) m += " <" + Keywords.Default + ">";
                return m + ": ";
            }
        }
    }

    public sealed class PromptEntityOptions : PromptOptions
    {
        internal readonly List<KeyValuePair<Type, bool>> allowed = new List<KeyValuePair<Type, bool>>();
        public PromptEntityOptions(string message) : base(message) { }
        public string RejectMessage { get; private set; }
        public void SetRejectMessage(string message) => RejectMessage = message;
        /// <summary>
        /// This stub accepts AddAllowedClass whether or not SetRejectMessage was called first.
        /// AutoCAD throws when AddAllowedClass comes before SetRejectMessage.
        /// </summary>
        public void AddAllowedClass(Type type, bool exactMatch) => allowed.Add(new KeyValuePair<Type, bool>(type, !exactMatch));
    }

    public sealed class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }
    }

    public sealed class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }
        public PromptKeywordOptions(string messageAndKeywords, string globalKeywords) : base(messageAndKeywords) { SetMessageAndKeywords(messageAndKeywords, globalKeywords); }
    }

    public abstract class PromptNumericalOptions : PromptOptions
    {
        protected PromptNumericalOptions(string message) : base(message) { }
        public bool AllowNegative { get; set; } = true;
        public bool AllowZero { get; set; } = true;
        public bool UseDefaultValue { get; set; }
    }

    public sealed class PromptDoubleOptions : PromptNumericalOptions
    {
        public PromptDoubleOptions(string message) : base(message) { }
        public double DefaultValue { get; set; }
        protected override string DefaultText => UseDefaultValue ? DefaultValue.ToString(CultureInfo.InvariantCulture) : null;
    }

    public sealed class PromptDistanceOptions : PromptNumericalOptions
    {
        public PromptDistanceOptions(string message) : base(message) { }
        public double DefaultValue { get; set; }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
        protected override string DefaultText => UseDefaultValue ? DefaultValue.ToString(CultureInfo.InvariantCulture) : null;
    }
}
