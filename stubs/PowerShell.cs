// Stands in for the PowerShell host API (System.Management.Automation) with Windows Update behind it: runs only the update-history script (new-object -com Microsoft.Update.Searcher; .QueryHistory(start,count)), answered from $STUBS_DATA (env STUBS_DATA, default <ApplicationData>/stubs)/windowsupdate.xml: <windowsupdate><entry Date="2024-05-01T10:00:00Z" Title="…" Operation="1" ResultCode="2"/></windowsupdate>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace System.Management.Automation
{
    public abstract class PSMemberInfo
    {
    }

    public abstract class PSPropertyInfo : PSMemberInfo
    {
        public abstract object Value { get; set; }
    }

    public class PSNoteProperty : PSPropertyInfo
    {
        /// <summary>
        /// The library's note property takes a name and a value, but here it takes only the value,
        /// so a PSObject's properties have no names and can be told apart only by order or by value
        /// type.
        /// </summary>
        public PSNoteProperty(object value) { Value = value; }
        public override object Value { get; set; }
    }

    public abstract class PSMemberInfoCollection<T> : IEnumerable<T> where T : PSMemberInfo
    {
        public abstract void Add(T member);
        public abstract IEnumerator<T> GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class PSObject
    {
        sealed class MemberList : PSMemberInfoCollection<PSPropertyInfo>
        {
            readonly List<PSPropertyInfo> items = new List<PSPropertyInfo>();
            public override void Add(PSPropertyInfo member) { items.Add(member); }
            public override IEnumerator<PSPropertyInfo> GetEnumerator() { return items.GetEnumerator(); }
        }

        readonly MemberList properties = new MemberList();

        public PSMemberInfoCollection<PSPropertyInfo> Properties { get { return properties; } }
    }

    /// <summary>A pipeline: PowerShell.Create().AddScript(script).Invoke().</summary>
    public sealed class PowerShell : IDisposable
    {
        readonly List<string> lines = new List<string>();

        PowerShell() { }

        public static PowerShell Create() { return new PowerShell(); }

        public PowerShell AddScript(string script)
        {
            // The script is split on line breaks and semicolons without regard to quoting, so this
            // is no PowerShell parser.
            lines.AddRange(script.Split('\n', '\r', ';').Select(l => l.Trim()).Where(l => l.Length > 0));
            return this;
        }

        /// <summary>Runs the script line by line; a line it does not know throws NotSupportedException.</summary>
        public Collection<PSObject> Invoke()
        {
            var output = new Collection<PSObject>();
            var searchers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string line in lines)
            {
                Match m = Regex.Match(line, @"^\$(\w+)\s*=\s*new-object\s+-com(object)?\s+[""']?Microsoft\.Update\.Searcher[""']?$", RegexOptions.IgnoreCase);
                if (m.Success) { searchers.Add(m.Groups[1].Value); continue; }
                m = Regex.Match(line, @"^\$(\w+)\.QueryHistory\(\s*(\d+)\s*,\s*(\d+)\s*\)$", RegexOptions.IgnoreCase);
                if (m.Success && searchers.Contains(m.Groups[1].Value))
                {
                    foreach (PSObject entry in History().Skip(int.Parse(m.Groups[2].Value)).Take(int.Parse(m.Groups[3].Value)))
                        output.Add(entry);
                    continue;
                }
                // Any other line is refused instead of being run as real PowerShell would run it.
                throw new NotSupportedException("The PowerShell stand-in cannot run: " + line);
            }
            return output;
        }

        public void Dispose() { }

        /// <summary>The update history, newest first (as Windows Update keeps it); each entry's attributes become its properties.</summary>
        static IEnumerable<PSObject> History()
        {
            string file = StubsData.PathOf("windowsupdate.xml");
            if (!File.Exists(file)) return Enumerable.Empty<PSObject>();
            return XDocument.Load(file).Root.Elements("entry")
                .Select(e =>
                {
                    var o = new PSObject();
                    foreach (XAttribute a in e.Attributes())
                        o.Properties.Add(new PSNoteProperty(Typed(a)));
                    return o;
                })
                .OrderByDescending(o => o.Properties.Select(p => p.Value).OfType<DateTime>().DefaultIfEmpty(DateTime.MinValue).First())
                .ToList();
        }

        static object Typed(XAttribute a)
        {
            int n;
            if (a.Name.LocalName == "Date")
                return DateTime.Parse(a.Value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            return int.TryParse(a.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? (object)n : a.Value;
        }
    }
}
