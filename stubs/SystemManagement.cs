// Stand-in for WMI (System.Management): instances per namespace and class come from $STUBS_DATA/wmi.xml (format: README, "Stand-ins"); only the members the tree calls.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace System.Management
{
    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message) { }
    }

    public class ObjectGetOptions { }

    public class InvokeMethodOptions { }

    public class ConnectionOptions
    {
        public bool EnablePrivileges { get; set; }
    }

    public class ManagementScope
    {
        internal readonly string Namespace;
        /// <summary>
        /// The options, EnablePrivileges included, are ignored and no connection is ever made; the
        /// real scope uses them when it connects.
        /// </summary>
        public ManagementScope(string path, ConnectionOptions options) { Namespace = Wmi.Namespace(path); }
    }

    public class ManagementPath
    {
        internal readonly string Path;
        public ManagementPath(string path) { Path = path; }
    }

    public class ObjectQuery
    {
        internal readonly string QueryString;
        public ObjectQuery(string query) { QueryString = query; }
    }

    public class PropertyData
    {
        internal PropertyData(object value) { Value = value; }
        public object Value { get; private set; }
    }

    public class PropertyDataCollection
    {
        readonly ManagementBaseObject owner;
        internal PropertyDataCollection(ManagementBaseObject owner) { this.owner = owner; }
        /// <summary>
        /// A missing property gives a PropertyData with a null Value here, unless a SELECT list
        /// excludes it; the real collection throws a ManagementException.
        /// </summary>
        public PropertyData this[string propertyName] { get { return new PropertyData(owner[propertyName]); } }
    }

    public class ManagementBaseObject
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        internal HashSet<string> Selected; // a SELECT property list; null = all properties

        internal ManagementBaseObject() { }

        public object this[string propertyName]
        {
            get
            {
                object value;
                if (Values.TryGetValue(propertyName, out value)) return value;
                if (Selected != null && !Selected.Contains(propertyName)) throw new ManagementException("Not found");
                // Without a SELECT list, any unknown name reads as null here, where real WMI
                // throws ManagementException (Not found) for a property the class does not define.
                return null;
            }
            set { Values[propertyName] = value; }
        }

        public PropertyDataCollection Properties { get { return new PropertyDataCollection(this); } }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal string Namespace, ClassName, KeyName, KeyValue; // KeyName null: the class itself

        internal ManagementObject() { }

        public ManagementObject(string scopeString, string pathString, ObjectGetOptions options)
        {
            Namespace = Wmi.Namespace(scopeString);
            Wmi.ParsePath(pathString, ref Namespace, out ClassName, out KeyName, out KeyValue);
        }

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            return Wmi.Invoke(this, methodName, inParameters ?? new ManagementBaseObject());
        }
    }

    public class ManagementClass : ManagementObject
    {
        public ManagementClass(string path) : this(null, new ManagementPath(path), null) { }

        public ManagementClass(ManagementScope scope, ManagementPath path, ObjectGetOptions options)
        {
            Namespace = scope == null ? Wmi.Namespace(null) : scope.Namespace;
            Wmi.ParsePath(path.Path, ref Namespace, out ClassName, out KeyName, out KeyValue);
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(Wmi.Instances(Wmi.Load(), Namespace, ClassName).Select(i => Wmi.ToObject(Namespace, ClassName, i, null)).ToList());
        }

        /// <summary>
        /// Returns an empty object for any method name, with no parameters defined, so any property
        /// name can be set on it; the real call returns the named method's in-parameters from the
        /// class definition.
        /// </summary>
        public ManagementBaseObject GetMethodParameters(string methodName) { return new ManagementBaseObject(); }

        // The object[] form: arguments by position in, out parameters written back into the array; returns ReturnValue.
        public object InvokeMethod(string methodName, object[] args)
        {
            string[] names;
            // Argument positions are known only for Win32_Process.Create; for every other method
            // no argument reaches the call and none is written back, while the real class takes
            // the order from the method's definition.
            Wmi.Signatures.TryGetValue(ClassName + "." + methodName, out names);
            names = names ?? new string[0];
            var inParams = new ManagementBaseObject();
            for (int i = 0; args != null && i < args.Length && i < names.Length; i++) inParams[names[i]] = args[i];
            var outParams = Wmi.Invoke(this, methodName, inParams);
            for (int i = 0; args != null && i < args.Length && i < names.Length; i++)
                if (outParams.Values.ContainsKey(names[i])) args[i] = outParams[names[i]];
            return outParams["ReturnValue"];
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        readonly List<ManagementObject> items;
        internal ManagementObjectCollection(List<ManagementObject> items) { this.items = items; }

        public int Count { get { return items.Count; } }

        public ManagementObjectEnumerator GetEnumerator() { return new ManagementObjectEnumerator(items); }

        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }

        public class ManagementObjectEnumerator
        {
            readonly List<ManagementObject> items;
            int index = -1;
            internal ManagementObjectEnumerator(List<ManagementObject> items) { this.items = items; }
            public ManagementBaseObject Current { get { return items[index]; } }
            public bool MoveNext() { return ++index < items.Count; }
        }
    }

    public class ManagementObjectSearcher
    {
        readonly string scope, query;

        public ManagementObjectSearcher(string queryString) : this(null, queryString) { }

        public ManagementObjectSearcher(string scope, string queryString) { this.scope = Wmi.Namespace(scope); query = queryString; }

        public ManagementObjectSearcher(ObjectQuery query) : this(null, query.QueryString) { }

        /// <summary>
        /// The query runs when Get is called, so a bad query throws from Get; the real searcher
        /// reports such errors when the collection is enumerated.
        /// </summary>
        public ManagementObjectCollection Get() { return new ManagementObjectCollection(Wmi.Query(scope, query)); }
    }

    // The repository: wmi.xml read on every call, the WQL subset, object paths and the methods.
    internal static class Wmi
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        const StringComparison IC = StringComparison.OrdinalIgnoreCase;

        internal static readonly Dictionary<string, string[]> Signatures = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "Win32_Process.Create", new[] { "CommandLine", "CurrentDirectory", "ProcessStartupInformation", "ProcessId" } },
        };

        static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "string", typeof(string) }, { "datetime", typeof(string) }, { "reference", typeof(string) },
            { "boolean", typeof(bool) }, { "uint8", typeof(byte) }, { "sint8", typeof(sbyte) },
            { "uint16", typeof(ushort) }, { "sint16", typeof(short) }, { "uint32", typeof(uint) }, { "sint32", typeof(int) },
            { "uint64", typeof(ulong) }, { "sint64", typeof(long) }, { "real32", typeof(float) }, { "real64", typeof(double) },
        };

        static string FilePath { get { return StubsData.PathOf("wmi.xml"); } }

        internal static XDocument Load()
        {
            return File.Exists(FilePath) ? XDocument.Load(FilePath) : new XDocument(new XElement("wmi"));
        }

        static void Save(XDocument doc)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            doc.Save(FilePath);
        }

        // "root\CIMV2", "\\.\root\cimv2", "//./root/cimv2" → "root\cimv2"; none → root\cimv2.
        internal static string Namespace(string scope)
        {
            string s = (scope ?? "").Replace('/', '\\');
            if (s.StartsWith(@"\\")) { int i = s.IndexOf('\\', 2); s = i < 0 ? "" : s.Substring(i + 1); }
            s = s.Trim('\\', ' ');
            return s.Length == 0 ? @"root\cimv2" : s.ToLowerInvariant();
        }

        internal static IEnumerable<XElement> Instances(XDocument doc, string ns, string cls)
        {
            return doc.Root.Elements("namespace").Where(n => Namespace((string)n.Attribute("name")) == ns)
                .Elements("class").Where(c => string.Equals((string)c.Attribute("name"), cls, IC)).Elements("instance");
        }

        static IEnumerable<string> ClassNames(XDocument doc, string ns)
        {
            return doc.Root.Elements("namespace").Where(n => Namespace((string)n.Attribute("name")) == ns)
                .Elements("class").Select(c => (string)c.Attribute("name"));
        }

        // A property: <p name="X" type="uint32">5</p>; arrays ("string[]") as <v> children or whitespace-separated text.
        static object Value(XElement p)
        {
            string t = ((string)p.Attribute("type") ?? "string").Trim();
            bool isArray = t.EndsWith("[]");
            if (isArray) t = t.Substring(0, t.Length - 2);
            Type type;
            if (!Types.TryGetValue(t, out type)) throw new ManagementException("Invalid type '" + t + "' of property " + (string)p.Attribute("name"));
            if (!isArray) return Scalar(type, p.Value);
            string[] items = p.Elements("v").Any() ? p.Elements("v").Select(v => v.Value).ToArray()
                : p.Value.Split(new[] { ' ', '\t', '\r', '\n', ',' }, StringSplitOptions.RemoveEmptyEntries);
            var array = Array.CreateInstance(type, items.Length);
            for (int i = 0; i < items.Length; i++) array.SetValue(Scalar(type, items[i]), i);
            return array;
        }

        static object Scalar(Type type, string text)
        {
            if (type == typeof(string)) return text;
            if (type == typeof(bool)) return text.Trim() == "1" || string.Equals(text.Trim(), "true", IC);
            return Convert.ChangeType(text.Trim(), type, Inv);
        }

        static Dictionary<string, object> Properties(XElement instance)
        {
            var d = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var p in instance.Elements("p")) d[(string)p.Attribute("name")] = Value(p);
            return d;
        }

        internal static ManagementObject ToObject(string ns, string cls, XElement instance, List<string> select)
        {
            var o = new ManagementObject { Namespace = ns, ClassName = cls };
            foreach (var kv in Properties(instance))
                if (select == null || select.Contains(kv.Key, StringComparer.OrdinalIgnoreCase)) o.Values[kv.Key] = kv.Value;
            if (select != null) o.Selected = new HashSet<string>(select, StringComparer.OrdinalIgnoreCase);
            return o;
        }

        // Object path: [\\server\namespace:]Class[.Key='value'|.Key="value"|.Key=bare]
        internal static void ParsePath(string path, ref string ns, out string cls, out string key, out string value)
        {
            var m = Regex.Match(path ?? "", @"^\s*(?:(?<ns>.*?):)??(?<cls>[A-Za-z_]\w*)(?:\.(?<key>\w+)\s*=\s*(?:'(?<v>(?:\\.|[^'\\])*)'|""(?<v>(?:\\.|[^""\\])*)""|(?<v>[^'""\s]+)))?\s*$", RegexOptions.Singleline);
            if (!m.Success) throw new ManagementException("Invalid object path");
            if (m.Groups["ns"].Success) ns = Namespace(m.Groups["ns"].Value);
            cls = m.Groups["cls"].Value;
            key = m.Groups["key"].Success ? m.Groups["key"].Value : null;
            value = m.Groups["v"].Success ? m.Groups["v"].Value : null;
        }

        // A key value from a path matches written either escaped (\\.\X as \\\\.\\X) or as is.
        static bool KeyMatches(object instanceValue, string pathValue)
        {
            string s = Convert.ToString(instanceValue, Inv);
            return instanceValue != null && pathValue != null && (string.Equals(s, pathValue, IC) || string.Equals(s, Regex.Replace(pathValue, @"\\(.)", "$1"), IC));
        }

        static XElement Find(XDocument doc, string ns, string cls, string key, string value)
        {
            return Instances(doc, ns, cls).FirstOrDefault(i => KeyMatches(Properties(i).TryGet(key), value));
        }

        static object TryGet(this Dictionary<string, object> d, string key)
        {
            object v;
            return key != null && d.TryGetValue(key, out v) ? v : null;
        }

        internal static List<ManagementObject> Query(string ns, string wql)
        {
            var doc = Load();
            var assoc = Regex.Match(wql ?? "", @"^\s*ASSOCIATORS\s+OF\s+\{(?<path>[^}]*)\}\s*(?:WHERE\s+AssocClass\s*=\s*(?<assoc>\w+))?\s*$", RegexOptions.IgnoreCase);
            if (assoc.Success) return Associators(doc, ns, assoc.Groups["path"].Value, assoc.Groups["assoc"].Success ? assoc.Groups["assoc"].Value : null);
            // Other WQL, such as REFERENCES OF, ISA or further ASSOCIATORS OF clauses, fails here
            // as Invalid query, though real WMI accepts it.
            var q = new Wql(wql);
            // A FROM class with no entry in the data gives an empty list, where real WMI throws
            // ManagementException (Invalid class).
            return Instances(doc, ns, q.From).Where(i => q.Where(Properties(i))).Select(i => ToObject(ns, q.From, i, q.Select)).ToList();
        }

        // Instances of the association class whose Antecedent or Dependent names the source object give the object at their other end.
        static List<ManagementObject> Associators(XDocument doc, string ns, string sourcePath, string assocClass)
        {
            string cls, key, value, ns2 = ns, n1 = ns, n2 = ns;
            try { ParsePath(sourcePath, ref ns2, out cls, out key, out value); }
            catch (ManagementException) { throw new ManagementException("Invalid query"); }
            if (key == null) throw new ManagementException("Invalid query");
            var source = Find(doc, ns2, cls, key, value);
            if (source == null) throw new ManagementException("Not found");
            object sourceKey = Properties(source).TryGet(key);
            var result = new List<ManagementObject>();
            foreach (string ac in assocClass != null ? new[] { assocClass } : ClassNames(doc, ns2))
                foreach (var link in Instances(doc, ns2, ac).Select(Properties))
                {
                    n1 = n2 = ns2;
                    string a = link.TryGet("Antecedent") as string, d = link.TryGet("Dependent") as string;
                    if (a == null || d == null) continue;
                    string c1, k1, v1, c2, k2, v2;
                    ParsePath(a, ref n1, out c1, out k1, out v1);
                    ParsePath(d, ref n2, out c2, out k2, out v2);
                    bool fromA = string.Equals(c1, cls, IC) && KeyMatches(sourceKey, v1), fromD = string.Equals(c2, cls, IC) && KeyMatches(sourceKey, v2);
                    if (!fromA && !fromD) continue;
                    string tc = fromA ? c2 : c1, tk = fromA ? k2 : k1, tv = fromA ? v2 : v1, tn = fromA ? n2 : n1;
                    var target = Find(doc, tn, tc, tk, tv);
                    if (target != null) result.Add(ToObject(tn, tc, target, null));
                }
            return result;
        }

        static ManagementBaseObject Result(uint returnValue)
        {
            var r = new ManagementBaseObject();
            r["ReturnValue"] = returnValue;
            return r;
        }

        internal static ManagementBaseObject Invoke(ManagementObject target, string method, ManagementBaseObject inParams)
        {
            var doc = Load();
            XElement instance = null;
            if (target.KeyName != null && (instance = Find(doc, target.Namespace, target.ClassName, target.KeyName, target.KeyValue)) == null)
                throw new ManagementException("Not found");
            string name = target.ClassName + "." + method + (instance == null ? "" : "()");
            switch (name.ToLowerInvariant())
            {
                case "win32_process.create": return ProcessCreate(inParams);
                case "win32_share.create": return ShareCreate(doc, target.Namespace, target.ClassName, inParams);
                case "win32_share.delete()":
                    // Deleting removes only the data record; no real share is touched.
                    instance.Remove();
                    Save(doc);
                    return Result(0);
                case "win32_volume.defraganalysis()":
                    // The answer comes from the DirtyBitSet, FileSystem and DefragRecommended
                    // properties in the data instead of an analysis of the volume, and no
                    // DefragAnalysis object is returned.
                    var v = Properties(instance);
                    if (Convert.ToBoolean(v.TryGet("DirtyBitSet") ?? false)) return Result(3); // volume dirty bit is set
                    string fs = v.TryGet("FileSystem") as string;
                    if (fs != null && !new[] { "NTFS", "FAT", "FAT32" }.Contains(fs, StringComparer.OrdinalIgnoreCase)) return Result(2); // not supported
                    object recommended = v.TryGet("DefragRecommended");
                    if (recommended == null) return Result(11); // unknown error: the data does not say
                    var r = Result(0);
                    r["DefragRecommended"] = Convert.ToBoolean(recommended);
                    return r;
            }
            // Only the four methods above are carried out; any other method throws here, even one
            // the real class defines.
            throw new ManagementException("Method not implemented");
        }

        static ManagementBaseObject ProcessCreate(ManagementBaseObject inParams)
        {
            string commandLine = ((inParams["CommandLine"] as string) ?? "").Trim();
            var m = Regex.Match(commandLine, @"^(?:""(?<f>[^""]*)""|(?<f>\S+))\s*(?<a>.*)$", RegexOptions.Singleline);
            if (!m.Success) return Result(21); // invalid parameter
            // The command line is split into file and arguments and started by Process.Start in
            // the calling process's context; ProcessStartupInformation is ignored.
            var start = new ProcessStartInfo(m.Groups["f"].Value, m.Groups["a"].Value) { UseShellExecute = false };
            if (inParams["CurrentDirectory"] is string) start.WorkingDirectory = (string)inParams["CurrentDirectory"];
            try
            {
                var process = Process.Start(start);
                var r = Result(0);
                r["ProcessId"] = (uint)process.Id;
                return r;
            }
            catch (Win32Exception e)
            {
                return Result(e.NativeErrorCode == 5 ? 2u : e.NativeErrorCode == 2 || e.NativeErrorCode == 3 ? 9u : 8u); // access denied, path not found, unknown failure
            }
        }

        static ManagementBaseObject ShareCreate(XDocument doc, string ns, string cls, ManagementBaseObject p)
        {
            string name = p["Name"] as string, path = p["Path"] as string;
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(path) || p["Type"] == null) return Result(21); // invalid parameter
            uint type = Convert.ToUInt32(p["Type"], Inv);
            if ((type & 0x7FFFFFFF) > 3) return Result(21);
            if (Find(doc, ns, cls, "Name", name) != null) return Result(22); // duplicate share
            if ((type & 0x7FFFFFFF) == 0 && !Directory.Exists(path)) return Result(24); // unknown device or directory
            var ne = doc.Root.Elements("namespace").FirstOrDefault(n => Namespace((string)n.Attribute("name")) == ns);
            if (ne == null) doc.Root.Add(ne = new XElement("namespace", new XAttribute("name", ns)));
            var ce = ne.Elements("class").FirstOrDefault(c => string.Equals((string)c.Attribute("name"), cls, IC));
            if (ce == null) ne.Add(ce = new XElement("class", new XAttribute("name", cls)));
            Func<string, string, object, XElement> prop = (n, t, v) => new XElement("p", new XAttribute("name", n), new XAttribute("type", t), Convert.ToString(v, Inv));
            var instance = new XElement("instance", prop("Name", "string", name), prop("Path", "string", path),
                prop("Type", "uint32", type), prop("AllowMaximum", "boolean", p["MaximumAllowed"] == null), prop("Status", "string", "OK"));
            if (p["Description"] != null) instance.Add(prop("Description", "string", p["Description"]));
            if (p["MaximumAllowed"] != null) instance.Add(prop("MaximumAllowed", "uint32", Convert.ToUInt32(p["MaximumAllowed"], Inv)));
            // Creating a share only adds an instance to wmi.xml; nothing is shared on the system,
            // and Access and Password are not read.
            ce.Add(instance);
            Save(doc);
            return Result(0);
        }

        // WQL: SELECT * | a, b FROM Class [WHERE condition]; the condition is compiled into a predicate.
        sealed class Wql
        {
            internal string From;
            internal List<string> Select; // null for *
            internal Func<Dictionary<string, object>, bool> Where = _ => true;
            readonly List<string> tokens = new List<string>();
            int pos;

            internal Wql(string text)
            {
                int end = 0;
                for (var m = Regex.Match(text ?? "", @"\G\s*(?:'(?:\\.|[^'\\])*'|""(?:\\.|[^""\\])*""|<>|!=|<=|>=|[=<>(),*]|[\w$.\-]+)"); m.Success; m = m.NextMatch())
                {
                    tokens.Add(m.Value.Trim());
                    end = m.Index + m.Length;
                }
                if ((text ?? "").Substring(end).Trim().Length > 0) Fail();
                Expect("SELECT");
                if (Accept("*") == null)
                {
                    Select = new List<string> { Name() };
                    while (Accept(",") != null) Select.Add(Name());
                }
                Expect("FROM");
                From = Name();
                if (Accept("WHERE") != null) Where = Or();
                if (pos != tokens.Count) Fail();
            }

            static void Fail() { throw new ManagementException("Invalid query"); }
            string Peek { get { return pos < tokens.Count ? tokens[pos] : ""; } }
            string Accept(string t) { return string.Equals(Peek, t, IC) ? tokens[pos++] : null; }
            void Expect(string t) { if (Accept(t) == null) Fail(); }

            string Name()
            {
                if (!Regex.IsMatch(Peek, @"^[A-Za-z_]\w*$")) Fail();
                return tokens[pos++];
            }

            Func<Dictionary<string, object>, bool> Or()
            {
                var left = And();
                while (Accept("OR") != null) { var l = left; var r = And(); left = p => l(p) || r(p); }
                return left;
            }

            Func<Dictionary<string, object>, bool> And()
            {
                var left = Not();
                while (Accept("AND") != null) { var l = left; var r = Not(); left = p => l(p) && r(p); }
                return left;
            }

            Func<Dictionary<string, object>, bool> Not()
            {
                if (Accept("NOT") != null) { var inner = Not(); return p => !inner(p); }
                if (Accept("(") != null) { var inner = Or(); Expect(")"); return inner; }
                string prop = Name();
                if (Accept("IS") != null)
                {
                    bool not = Accept("NOT") != null;
                    Expect("NULL");
                    return p => (p.TryGet(prop) == null) != not;
                }
                if (Accept("LIKE") != null)
                {
                    var like = new Regex("^" + Regex.Replace(Literal(), @"\[[^\]]*\]|%|_|[^\[%_]+",
                        m => m.Value == "%" ? ".*" : m.Value == "_" ? "." : m.Value[0] == '[' ? m.Value : Regex.Escape(m.Value)) + "$",
                        RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    return p => p.TryGet(prop) != null && like.IsMatch(Convert.ToString(p.TryGet(prop), Inv));
                }
                string op = Peek;
                if (!new[] { "=", "<>", "!=", "<", ">", "<=", ">=" }.Contains(op)) Fail();
                pos++;
                string value = Literal();
                return p =>
                {
                    object v = p.TryGet(prop);
                    if (v == null) return false;
                    int c = Compare(v, value);
                    return op == "=" ? c == 0 : op == "<>" || op == "!=" ? c != 0 : op == "<" ? c < 0 : op == ">" ? c > 0 : op == "<=" ? c <= 0 : c >= 0;
                };
            }

            // A quoted string (backslash escapes), a number or a bare word such as True.
            string Literal()
            {
                string t = Peek;
                if (t.Length == 0 || "=<>!(),*".IndexOf(t[0]) >= 0) Fail();
                pos++;
                return t[0] == '\'' || t[0] == '"' ? Regex.Replace(t.Substring(1, t.Length - 2), @"\\(.)", "$1") : t;
            }

            static int Compare(object v, string literal)
            {
                decimal x;
                if (v is IConvertible && !(v is string) && !(v is bool) && decimal.TryParse(literal, NumberStyles.Float, Inv, out x))
                    return Convert.ToDecimal(v, Inv).CompareTo(x);
                return string.Compare(Convert.ToString(v, Inv), literal, IC);
            }
        }
    }
}
