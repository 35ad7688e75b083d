// Stands in for the File History tool FileHistory\fhsetup.exe / fhsetup64.exe installed beside Business.dll,
// which BackupData.FileHistoryEnabled runs. It prints the protection state from $STUBS_DATA/filehistory.xml,
// <filehistory state="0xff"/>, as "ProtectionState: 0x<hex>" (0x0 not tracked, 0x1 off, 0x2 disabled by
// policy, which the code reads as disabled; 0xff working and the rest as on), or, with error="…", an
// "Erro: …" line (disabled). No file means File History was never configured: state 0x0.
using System;
using System.IO;
using System.Xml.Linq;

namespace FileHistory
{
    public static class Program
    {
        public static void Main()
        {
            string file = StubsData.PathOf("filehistory.xml");
            XElement config = File.Exists(file) ? XDocument.Load(file).Root : new XElement("filehistory");
            if (config.Attribute("error") != null)
                Console.Write("Erro: " + (string)config.Attribute("error") + "\r\n");
            else
                Console.Write("ProtectionState: 0x" + Convert.ToInt32((string)config.Attribute("state") ?? "0", 16).ToString("x") + "\r\n");
        }
    }
}
