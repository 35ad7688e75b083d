using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Business
{
    /// <summary>
    /// History of the system restore points, kept as ConfHistoryCriticalEvents keeps the critical
    /// events: the newest file of the log folder holds the serialized list.
    /// </summary>
    public static class ConfHistoryRestorePointBusiness
    {
        public static string PathSaveFileLog
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"LORRILIA/RestorePoint/log");
            }
        }

        /// <summary>
        /// The saved history; empty when none was saved yet.
        /// </summary>
        public static List<RestorePointLOG> GetListStartLastLOG()
        {
            List<RestorePointLOG> listlog = new List<RestorePointLOG>();

            if (!Directory.Exists(PathSaveFileLog))
                Directory.CreateDirectory(PathSaveFileLog);

            FileInfo dirNewest = ConfHistoryCriticalEvents.GetNewestFile(new DirectoryInfo(PathSaveFileLog));

            if (dirNewest == null)
                return listlog;

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(dirNewest.FullName);

            XmlSerializer ser = new XmlSerializer(listlog.GetType());
            return (List<RestorePointLOG>)ser.Deserialize(new XmlNodeReader(doc.DocumentElement));
        }
    }
}
