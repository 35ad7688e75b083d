// Stands in for the diagnostics tool <install folder>\App\ldiag\{x64,x86}\cli.exe that DiagBusiness and
// DiagDataBusiness run with "--LORRILIA". Modules, devices and tests come from $STUBS_DATA/diag.xml:
// <diag><module name="Memory" token="memory"><device ID="…" DISPLAY_NAME="…" INDEX="0"/>
// <test name="…" id="1.1.1" result="PASSED" seconds="1"/></module></diag>.
// -A lists "name:::token"; -M<token> -D lists each device's attributes as "key:::value" lines, ID first;
// -M<token> -L lists "name:::id"; -M<token>[,<token>] [-T<id>[,<id>]] runs those tests (all the module's
// when no -T), printing "START:::<token>:::<id>", "RESULT:::<token>:::<id>:::<result>" and "FINISHED:::<result>".
// A line "a" on standard input stops the run: the running test's result is CANCELLED.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace DiagCli
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.Out.NewLine = "\r\n";
            string file = StubsData.PathOf("diag.xml");
            List<XElement> modules = File.Exists(file) ? XDocument.Load(file).Root.Elements("module").ToList() : new List<XElement>();

            if (args.Contains("-A"))
            {
                foreach (XElement module in modules)
                    Console.WriteLine((string)module.Attribute("name") + ":::" + (string)module.Attribute("token"));
                return 0;
            }
            string[] tokens = Values(args, "-M");
            List<XElement> selected = modules.Where(m => tokens.Contains((string)m.Attribute("token"), StringComparer.OrdinalIgnoreCase)).ToList();
            if (args.Contains("-D"))
                foreach (XElement device in selected.Elements("device"))
                    foreach (XAttribute a in device.Attributes().OrderBy(a => a.Name == "ID" ? 0 : 1))
                        Console.WriteLine(a.Name + ":::" + a.Value);
            else if (args.Contains("-L"))
                foreach (XElement test in selected.Elements("test"))
                    Console.WriteLine((string)test.Attribute("name") + ":::" + (string)test.Attribute("id"));
            else
                return Run(selected.Elements("test"), Values(args, "-T"));
            return 0;
        }

        /// <summary>The comma-separated values of every argument starting with the prefix.</summary>
        static string[] Values(string[] args, string prefix)
        {
            return args.Where(a => a.StartsWith(prefix)).SelectMany(a => a.Substring(prefix.Length).Split(',')).ToArray();
        }

        static int Run(IEnumerable<XElement> tests, string[] ids)
        {
            ManualResetEvent stop = new ManualResetEvent(false);
            Thread input = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    if (line.Trim() == "a") { stop.Set(); return; }
            }) { IsBackground = true };
            input.Start();

            string overall = "PASSED";
            foreach (XElement test in tests.Where(t => ids.Length == 0 || ids.Contains((string)t.Attribute("id"))))
            {
                string name = (string)test.Parent.Attribute("token") + ":::" + (string)test.Attribute("id");
                Console.WriteLine("START:::" + name);
                if (stop.WaitOne(TimeSpan.FromSeconds((double?)test.Attribute("seconds") ?? 0)))
                {
                    Console.WriteLine("RESULT:::" + name + ":::CANCELLED");
                    Console.WriteLine("FINISHED:::CANCELLED");
                    return 1;
                }
                string result = (string)test.Attribute("result") ?? "PASSED";
                if (result != "PASSED")
                    overall = "FAILED";
                Console.WriteLine("RESULT:::" + name + ":::" + result);
            }
            Console.WriteLine("FINISHED:::" + overall);
            return 0;
        }
    }
}
