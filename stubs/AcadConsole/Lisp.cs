// Stand-in for AutoCAD's LISP reader and printer, as far as the command line needs them: it reads a call
// "(name arg ...)" into the ResultBuffer a .NET LISP function receives, and prints what it returns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace AcadConsole
{
    public static class Lisp
    {
        /// <summary>Reads "(name arg ...)": the function name and its arguments, null when there are none.</summary>
        public static string Read(string text, out ResultBuffer args)
        {
            int i = 0;
            List<object> call = ReadList(text, ref i);
            if (call.Count == 0 || !(call[0] is Symbol name)) throw new FormatException("bad function: " + text);
            args = null;
            if (call.Count > 1)
            {
                args = new ResultBuffer();
                foreach (object a in call.Skip(1)) Add(args, a);
            }
            return name.Name;
        }

        private sealed class Symbol { public string Name; }
        private sealed class Dotted { public List<object> Items; public object Tail; }

        private static void SkipSpace(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

        private static List<object> ReadList(string s, ref int i)
        {
            SkipSpace(s, ref i);
            if (i >= s.Length || s[i] != '(') throw new FormatException("expected (");
            i++;
            var items = new List<object>();
            while (true)
            {
                SkipSpace(s, ref i);
                if (i >= s.Length) throw new FormatException("malformed list on input");
                if (s[i] == ')') { i++; return items; }
                if (s[i] == '.' && i + 1 < s.Length && char.IsWhiteSpace(s[i + 1]) && items.Count > 0)
                {
                    i++;
                    object tail = ReadAtom(s, ref i);
                    SkipSpace(s, ref i);
                    if (i >= s.Length || s[i] != ')') throw new FormatException("bad dotted pair");
                    i++;
                    var d = new List<object> { new Dotted { Items = items, Tail = tail } };
                    return d;
                }
                items.Add(ReadAtom(s, ref i));
            }
        }

        private static object ReadAtom(string s, ref int i)
        {
            SkipSpace(s, ref i);
            if (s[i] == '\'') { i++; return ReadAtom(s, ref i); }
            // A nested list is read as data whether it is quoted or not, whereas AutoCAD's LISP
            // evaluates an unquoted list as a function call.
            if (s[i] == '(')
            {
                List<object> l = ReadList(s, ref i);
                return l.Count == 1 && l[0] is Dotted d ? (object)d : l;
            }
            if (s[i] == '"')
            {
                var sb = new StringBuilder();
                for (i++; i < s.Length && s[i] != '"'; i++)
                {
                    // Only \n and \t are translated, and any other escaped character stands for
                    // itself, whereas AutoCAD's LISP also reads \r, \e and octal \nnn codes.
                    if (s[i] == '\\' && i + 1 < s.Length)
                    {
                        char c = s[++i];
                        sb.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c);
                    }
                    else sb.Append(s[i]);
                }
                i++;
                return sb.ToString();
            }
            int start = i;
            while (i < s.Length && !char.IsWhiteSpace(s[i]) && s[i] != '(' && s[i] != ')') i++;
            string tok = s.Substring(start, i - start);
            if (long.TryParse(tok, NumberStyles.Integer, CultureInfo.InvariantCulture, out long n)) return n;
            if (double.TryParse(tok, NumberStyles.Float, CultureInfo.InvariantCulture, out double r)) return r;
            if (tok.Equals("nil", StringComparison.OrdinalIgnoreCase)) return null;
            if (tok.Equals("T", StringComparison.OrdinalIgnoreCase)) return true;
            return new Symbol { Name = tok };
        }

        /// <summary>Adds one argument as AutoCAD hands it on: a list of two or three numbers is a point.</summary>
        private static void Add(ResultBuffer rb, object a)
        {
            switch (a)
            {
                case null: rb.Add(new TypedValue((int)LispDataType.Nil)); break;
                case bool _: rb.Add(new TypedValue((int)LispDataType.T_atom)); break;
                case string s: rb.Add(new TypedValue((int)LispDataType.Text, s)); break;
                case long n when n >= short.MinValue && n <= short.MaxValue: rb.Add(new TypedValue((int)LispDataType.Int16, (short)n)); break;
                case long n: rb.Add(new TypedValue((int)LispDataType.Int32, (int)n)); break;
                case double r: rb.Add(new TypedValue((int)LispDataType.Double, r)); break;
                // A symbol is passed on as its name in text, whereas AutoCAD's LISP passes the
                // value the symbol is bound to.
                case Symbol sym: rb.Add(new TypedValue((int)LispDataType.Text, sym.Name)); break;
                case Dotted d:
                    rb.Add(new TypedValue((int)LispDataType.ListBegin));
                    foreach (object x in d.Items) Add(rb, x);
                    Add(rb, d.Tail);
                    rb.Add(new TypedValue((int)LispDataType.DottedPair));
                    break;
                case List<object> l when l.Count >= 2 && l.Count <= 3 && l.All(x => x is long || x is double):
                    double[] v = l.Select(Convert.ToDouble).ToArray();
                    if (v.Length == 2) rb.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(v[0], v[1])));
                    else rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(v)));
                    break;
                case List<object> l when l.Count == 0: rb.Add(new TypedValue((int)LispDataType.Nil)); break;
                case List<object> l:
                    rb.Add(new TypedValue((int)LispDataType.ListBegin));
                    foreach (object x in l) Add(rb, x);
                    rb.Add(new TypedValue((int)LispDataType.ListEnd));
                    break;
            }
        }

        /// <summary>Prints a LISP function's result as the command line shows it.</summary>
        public static string Print(object value)
        {
            switch (value)
            {
                case null: return "nil";
                case bool b: return b ? "T" : "nil";
                case ResultBuffer rb: return PrintValues(rb.AsArray());
                case TypedValue tv: return PrintValues(new[] { tv });
                default: return Atom(value) ?? VlaObject(value);
            }
        }

        /// <summary>A COM object is a VLA-object to LISP, shown by its interface and address; anything else is nil.</summary>
        private static string VlaObject(object v)
        {
            Type t = v.GetType();
            if (t.Namespace == null || !t.Namespace.Contains(".Interop")) return "nil";
            // A hash code is printed where AutoCAD shows the object's address.
            return "#<VLA-OBJECT " + (t.GetInterface("I" + t.Name)?.Name ?? t.Name) + " " + System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(v).ToString("x16") + ">";
        }

        private static string PrintValues(TypedValue[] values)
        {
            int i = 0;
            var items = new List<string>();
            while (i < values.Length) items.Add(Item(values, ref i));
            return items.Count == 0 ? "nil" : items.Count == 1 ? items[0] : "(" + string.Join(" ", items) + ")";
        }

        private static string Item(TypedValue[] values, ref int i)
        {
            TypedValue tv = values[i++];
            switch (tv.TypeCode)
            {
                case (short)LispDataType.T_atom: return "T";
                case (short)LispDataType.Nil: return "nil";
                case (short)LispDataType.ListBegin:
                    var items = new List<string>();
                    while (i < values.Length)
                    {
                        short code = values[i].TypeCode;
                        if (code == (short)LispDataType.ListEnd) { i++; return items.Count == 0 ? "nil" : "(" + string.Join(" ", items) + ")"; }
                        if (code == (short)LispDataType.DottedPair)
                        {
                            i++;
                            string tail = items[items.Count - 1];
                            items.RemoveAt(items.Count - 1);
                            return "(" + string.Join(" ", items) + " . " + tail + ")";
                        }
                        items.Add(Item(values, ref i));
                    }
                    return "(" + string.Join(" ", items) + ")";
                default:   // an item with a drawing-data (DXF) code comes back to LISP as a dotted pair, as entget gives it
                    return tv.TypeCode < (short)LispDataType.Double ? "(" + tv.TypeCode + " . " + Atom(tv.Value) + ")" : Atom(tv.Value);
            }
        }

        private static string Atom(object v)
        {
            switch (v)
            {
                case null: return "nil";
                case string s: return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";
                case short _: case int _: case long _: return Convert.ToString(v, CultureInfo.InvariantCulture);
                case double d: return Real(d);
                case bool b: return b ? "T" : "nil";
                case Point3d p: return "(" + Real(p.X) + " " + Real(p.Y) + " " + Real(p.Z) + ")";
                case Point2d p: return "(" + Real(p.X) + " " + Real(p.Y) + ")";
                // The handle is printed where AutoCAD shows the entity name's own number, which is
                // not the handle.
                case ObjectId id: return "<Entity name: " + id.Handle + ">";
                default: return null;
            }
        }

        private static string Real(double d)
        {
            string s = d.ToString("G6", CultureInfo.InvariantCulture);
            return s.Contains(".") || s.Contains("E") || s.Contains("N") || s.Contains("I") ? s : s + ".0";
        }
    }
}
