// Stand-in for the DWG file: a drawing is written as JSON (Newtonsoft.Json). Each object is written with
// its fields; ids are written as hexadecimal handles; typed values as [group code, value], the group code
// giving the value's type as in DXF.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Geometry;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Autodesk.AutoCAD.DatabaseServices
{
    internal static class DrawingFile
    {
        [ThreadStatic] internal static Database Loading;

        private sealed class Drawing
        {
            public string NextHandle;
            public Dictionary<string, ObjectId> Roots;
            public Dictionary<string, JToken> Variables;
            public List<DBObject> Objects;
        }

        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new ShortNameBinder(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            Converters = { new ObjectIdConverter(), new HandleConverter(), new TypedValueConverter(), new ResultBufferConverter(), new Point3dConverter(), new Point2dConverter(), new Vector3dConverter() },
            NullValueHandling = NullValueHandling.Ignore,
            Formatting = Formatting.Indented,
        };

        internal static string Save(Database db)
        {
            // Erased objects are written too, with their erase flag, so they load back erased.
            // AutoCAD does not file erased objects into a DWG.
            var d = new Drawing
            {
                NextHandle = db.nextHandle.ToString("X"),
                Roots = db.roots,
                Variables = db.variables.ToDictionary(v => v.Key, v => v.Value == null ? JValue.CreateNull() : JToken.FromObject(v.Value, JsonSerializer.Create(settings))),
                Objects = db.objects.Values.OrderBy(o => o.handle).ToList(),
            };
            return JsonConvert.SerializeObject(d, settings);
        }

        internal static void Load(Database db, string json)
        {
            Database previous = Loading;
            Loading = db;
            try
            {
                var d = JsonConvert.DeserializeObject<Drawing>(json, settings);
                db.objects.Clear();
                db.roots.Clear();
                foreach (var r in d.Roots) db.roots[r.Key] = r.Value;
                foreach (DBObject o in d.Objects) { o.db = db; db.objects[o.handle] = o; }
                db.nextHandle = Math.Max(Convert.ToInt64(d.NextHandle, 16), db.objects.Keys.DefaultIfEmpty(0).Max() + 1);
                if (d.Variables != null)
                    foreach (var v in d.Variables)
                    {
                        Type t = SystemVariables.Defaults.TryGetValue(v.Key, out object def) && def != null ? def.GetType() : typeof(object);
                        db.variables[v.Key] = v.Value.ToObject(t, JsonSerializer.Create(settings));
                    }
            }
            finally { Loading = previous; }
        }

        internal static string Write(object o) => JsonConvert.SerializeObject(o, typeof(object), settings);

        internal static void Restore(DBObject o, string json)
        {
            Database previous = Loading;
            Loading = o.db;
            try { JsonConvert.PopulateObject(json, o, settings); }
            finally { Loading = previous; }
        }

        internal static object Copy(DBObject o)
        {
            Database previous = Loading;
            Loading = o.db;
            try { return JsonConvert.DeserializeObject(Write(o), typeof(object), settings); }
            finally { Loading = previous; }
        }

        /// <summary>Writes the stand-in's own objects by their fields; auto-properties under their property names.</summary>
        private sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                if (type.Namespace == null || !type.Namespace.StartsWith("Autodesk.", StringComparison.Ordinal)) return base.GetSerializableMembers(type);
                var members = new List<MemberInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    members.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                if (member is FieldInfo f && f.DeclaringType.Namespace != null && f.DeclaringType.Namespace.StartsWith("Autodesk.", StringComparison.Ordinal))
                {
                    p.Readable = p.Writable = true;
                    if (f.Name.StartsWith("<")) p.PropertyName = f.Name.Substring(1, f.Name.IndexOf('>') - 1);
                    if (f.Name == "handle" && f.DeclaringType == typeof(DBObject)) p.Converter = new HexConverter();
                }
                return p;
            }

            protected override JsonContract CreateContract(Type objectType) =>
                IsOwn(objectType) && !objectType.IsArray && !objectType.IsInterface && !objectType.IsEnum ? CreateObjectContract(objectType) : base.CreateContract(objectType);

            private static bool IsOwn(Type t) => t.Namespace != null && t.Namespace.StartsWith("Autodesk.", StringComparison.Ordinal);

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                if (objectType.Namespace != null && objectType.Namespace.StartsWith("Autodesk.", StringComparison.Ordinal))
                {
                    var props = c.Properties.ToList();
                    c.Properties.Clear();
                    foreach (JsonProperty p in props) if (!c.Properties.Contains(p.PropertyName)) c.Properties.Add(p);
                }
                return c;
            }
        }

        /// <summary>Types are named by their full name; the stand-in assemblies are searched for them.</summary>
        private sealed class ShortNameBinder : ISerializationBinder
        {
            public void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                assemblyName = serializedType.Assembly == typeof(DBObject).Assembly || serializedType.Namespace.StartsWith("Autodesk.", StringComparison.Ordinal) ? null : serializedType.Assembly.GetName().Name;
                typeName = serializedType.FullName;
            }

            public Type BindToType(string assemblyName, string typeName)
            {
                if (assemblyName != null) return Type.GetType(typeName + ", " + assemblyName, true);
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type t = a.GetType(typeName);
                    if (t != null) return t;
                }
                foreach (string name in new[] { "AeccDbMgd" })
                {
                    try { Type t = Assembly.Load(name).GetType(typeName); if (t != null) return t; } catch (System.IO.IOException) { }
                }
                throw new JsonSerializationException("Unknown type " + typeName);
            }
        }

        private sealed class ObjectIdConverter : JsonConverter<ObjectId>
        {
            public override void WriteJson(JsonWriter w, ObjectId v, JsonSerializer s) { if (v.IsNull) w.WriteNull(); else w.WriteValue(v.handle.ToString("X")); }
            public override ObjectId ReadJson(JsonReader r, Type t, ObjectId existing, bool has, JsonSerializer s) =>
                r.TokenType == JsonToken.Null ? ObjectId.Null : new ObjectId(Loading, Convert.ToInt64((string)r.Value, 16));
        }

        private sealed class HexConverter : JsonConverter<long>
        {
            public override void WriteJson(JsonWriter w, long v, JsonSerializer s) => w.WriteValue(v.ToString("X"));
            public override long ReadJson(JsonReader r, Type t, long existing, bool has, JsonSerializer s) => Convert.ToInt64((string)r.Value, 16);
        }

        private sealed class HandleConverter : JsonConverter<Handle>
        {
            public override void WriteJson(JsonWriter w, Handle v, JsonSerializer s) => w.WriteValue(v.ToString());
            public override Handle ReadJson(JsonReader r, Type t, Handle existing, bool has, JsonSerializer s) => Handle.Parse((string)r.Value);
        }

        private sealed class Point3dConverter : JsonConverter<Point3d>
        {
            public override void WriteJson(JsonWriter w, Point3d v, JsonSerializer s) => s.Serialize(w, v.ToArray());
            public override Point3d ReadJson(JsonReader r, Type t, Point3d existing, bool has, JsonSerializer s) => new Point3d(s.Deserialize<double[]>(r));
        }

        private sealed class Point2dConverter : JsonConverter<Point2d>
        {
            public override void WriteJson(JsonWriter w, Point2d v, JsonSerializer s) => s.Serialize(w, v.ToArray());
            public override Point2d ReadJson(JsonReader r, Type t, Point2d existing, bool has, JsonSerializer s)
            {
                double[] a = s.Deserialize<double[]>(r);
                return new Point2d(a[0], a[1]);
            }
        }

        private sealed class Vector3dConverter : JsonConverter<Vector3d>
        {
            public override void WriteJson(JsonWriter w, Vector3d v, JsonSerializer s) => s.Serialize(w, new[] { v.X, v.Y, v.Z });
            public override Vector3d ReadJson(JsonReader r, Type t, Vector3d existing, bool has, JsonSerializer s)
            {
                double[] a = s.Deserialize<double[]>(r);
                return new Vector3d(a[0], a[1], a[2]);
            }
        }

        private sealed class ResultBufferConverter : JsonConverter<ResultBuffer>
        {
            public override void WriteJson(JsonWriter w, ResultBuffer v, JsonSerializer s) => s.Serialize(w, v.AsArray());
            public override ResultBuffer ReadJson(JsonReader r, Type t, ResultBuffer existing, bool has, JsonSerializer s) =>
                r.TokenType == JsonToken.Null ? null : new ResultBuffer(s.Deserialize<TypedValue[]>(r));
        }

        /// <summary>A typed value is [code, value]; the code tells the value's type, as DXF group codes do.</summary>
        private sealed class TypedValueConverter : JsonConverter<TypedValue>
        {
            public override void WriteJson(JsonWriter w, TypedValue v, JsonSerializer s)
            {
                w.WriteStartArray();
                w.WriteValue(v.TypeCode);
                if (v.Value is ObjectId id) w.WriteValue(id.handle.ToString("X"));
                else if (v.Value is Point3d p) s.Serialize(w, p.ToArray());
                else if (v.Value is Point2d q) s.Serialize(w, q.ToArray());
                else if (v.Value != null && ValueType(v.TypeCode) == typeof(object)) w.WriteValue(v.Value.GetType().FullName + ":" + Convert.ToString(v.Value, System.Globalization.CultureInfo.InvariantCulture));
                else s.Serialize(w, v.Value);
                w.WriteEndArray();
            }

            public override TypedValue ReadJson(JsonReader r, Type t, TypedValue existing, bool has, JsonSerializer s)
            {
                JArray a = JArray.Load(r);
                short code = a[0].Value<short>();
                JToken value = a.Count > 1 ? a[1] : null;
                if (value == null || value.Type == JTokenType.Null) return new TypedValue(code);
                Type type = ValueType(code);
                if (type == typeof(ObjectId)) return new TypedValue(code, new ObjectId(Loading, Convert.ToInt64((string)value, 16)));
                if (type == typeof(Point3d) && value is JArray p3) return new TypedValue(code, new Point3d(p3.Select(x => (double)x).ToArray()));
                if (type == typeof(Point2d)) { var p = (JArray)value; return new TypedValue(code, new Point2d((double)p[0], (double)p[1])); }
                if (type == typeof(object))
                {
                    string text = (string)value;
                    int colon = text.IndexOf(':');
                    return new TypedValue(code, Convert.ChangeType(text.Substring(colon + 1), Type.GetType(text.Substring(0, colon)), System.Globalization.CultureInfo.InvariantCulture));
                }
                return new TypedValue(code, value.ToObject(type));
            }

            internal static Type ValueType(int code)
            {
                // In this stub, codes 1000-1009 all read back as strings, 1004 included. AutoCAD
                // holds a 1004 binary chunk as a byte array.
                if (code >= 0 && code <= 9 || code >= 100 && code <= 105 || code >= 300 && code <= 309 || code >= 410 && code <= 419 || code >= 430 && code <= 439 || code >= 470 && code <= 479 || code == 999 || code >= 1000 && code <= 1009 || code == 5005) return typeof(string);
                if (code >= 10 && code <= 18 || code >= 110 && code <= 112 || code == 210 || code >= 1010 && code <= 1013 || code == 5009) return typeof(Point3d);
                if (code == 5002) return typeof(Point2d);
                if (code >= 38 && code <= 59 || code >= 140 && code <= 149 || code >= 460 && code <= 469 || code >= 1040 && code <= 1042 || code == 5001 || code == 5004) return typeof(double);
                if (code >= 60 && code <= 79 || code >= 170 && code <= 179 || code >= 270 && code <= 299 || code >= 370 && code <= 389 || code >= 400 && code <= 409 || code == 1070 || code == 5003) return typeof(short);
                if (code >= 90 && code <= 99 || code >= 420 && code <= 429 || code >= 440 && code <= 459 || code == 1071 || code == 5010) return typeof(int);
                if (code >= 160 && code <= 169) return typeof(long);
                if (code >= 320 && code <= 369 || code >= 390 && code <= 399 || code == 5006) return typeof(ObjectId);
                return typeof(object);
            }
        }
    }
}
