using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Business.DataAccess.Interfaces;
using Entity;
using Entity.DataConstants.Resources;

namespace Business.DataAccess
{
    using Util;

    /// <summary>
    /// The alert status of each screen, kept in status.xml under Local Store; the temp copy,
    /// statusTemp.xml, holds the statuses found since the last copy. A missing file is created
    /// on first read: the temp file from status.xml, status.xml with every screen at "None".
    /// </summary>
    public class StatusData : Data, IStatusData
    {
        private const string STATUS_FILE = "status.xml";
        private const string STATUS_TEMP_FILE = "statusTemp.xml";
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(List<StatusInfo>));

        private readonly string file;

        public StatusData()
            : this(false)
        {
        }

        /// <summary>
        /// With tempFile every call reads and writes the temp copy.
        /// </summary>
        public StatusData(bool tempFile)
        {
            file = FilePath(tempFile ? STATUS_TEMP_FILE : STATUS_FILE);
        }

        public List<StatusInfo> GetInformation()
        {
            return Read(file);
        }

        public void CopyTempFile()
        {
            Write(FilePath(STATUS_FILE), Read(FilePath(STATUS_TEMP_FILE)));
        }

        /// <summary>
        /// Null when no screen has this id.
        /// </summary>
        public StatusInfo GetStatusValue(string id)
        {
            return Read(file).FirstOrDefault(s => s.Id == id);
        }

        /// <summary>
        /// The statuses of the temp copy that differ from status.xml.
        /// </summary>
        public List<StatusInfo> NewStatusList()
        {
            List<StatusInfo> saved = Read(FilePath(STATUS_FILE));
            return Read(FilePath(STATUS_TEMP_FILE))
                .Where(s => !saved.Any(o => o.Id == s.Id && o.Status == s.Status)).ToList();
        }

        /// <summary>
        /// Replaces the entry with the same id, or adds it.
        /// </summary>
        public void SetStatusValue(StatusInfo status)
        {
            List<StatusInfo> list = Read(file);
            list.RemoveAll(s => s.Id == status.Id);
            list.Add(status);
            Write(file, list);
        }

        public void SaveStatusInfo(List<StatusInfo> listStatus)
        {
            Write(file, listStatus);
        }

        /// <summary>
        /// Deletes status.xml and its temp copy.
        /// </summary>
        public void Delete()
        {
            File.Delete(FilePath(STATUS_FILE));
            File.Delete(FilePath(STATUS_TEMP_FILE));
        }

        private static string FilePath(string name)
        {
            return Util.GetAppDataFolder() + ResourceFolders.LOCAL_STORE + name;
        }

        private static List<StatusInfo> Read(string path)
        {
            if (!File.Exists(path))
            {
                string main = FilePath(STATUS_FILE);
                Write(path, path != main && File.Exists(main) ? Read(main) : Enum.GetNames(typeof(global::Business.Desktop.Alert.ModuleAlert))
                    .Select(id => new StatusInfo { Id = id, Status = AlertType.NONE }).ToList());
            }
            using (FileStream stream = File.OpenRead(path))
                return (List<StatusInfo>)serializer.Deserialize(stream);
        }

        private static void Write(string path, List<StatusInfo> list)
        {
            Directory.CreateDirectory(Util.GetAppDataFolder() + ResourceFolders.LOCAL_STORE);
            using (FileStream stream = File.Create(path))
                serializer.Serialize(stream, list);
        }
    }
}
