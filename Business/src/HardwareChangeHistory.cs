/*
 * Holds hardware device data in two serializable classes: HardwareChange describes one device by
 * name, description, manufacturer, device id, status, service and date, while HardwareChangeLOG
 * records one change to a device with a command, status, date, the name of the changed property
 * and its old and new values. Each class only stores values through its properties and sets no
 * defaults.
 */
using System;
using Microsoft.Win32;
using Util;
using Entity;

namespace Business
{
    /// <summary>
    /// Serialization reads the private fields, so renaming them changes the serialized form.
    /// </summary>
    [Serializable]
    public class HardwareChange
    {
        string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        string description;
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        string manufacturer;
        public string Manufacturer
        {
            get { return manufacturer; }
            set { manufacturer = value; }
        }
        string deviceId;
        public string DeviceId
        {
            get { return deviceId; }
            set { deviceId = value; }
        }
        string status;
        public string Status
        {
            get { return status; }
            set { status = value; }
        }
        string service;
        public string Service
        {
            get { return service; }
            set { service = value; }
        }
        /// <summary>
        /// If never set, this keeps the DateTime default of DateTime.MinValue.
        /// </summary>
        DateTime date;
        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }

        /// <summary>
        /// Only Name appears in lists, so a device with no Name shows as null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
 
    /// <summary>
    /// class that keeps track of the Drivers that have been installed in the Customer PC
    /// </summary>
    [Serializable]
    public class HardwareChangeLOG
    {
        string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        string deviceId;
        public string DeviceId
        {
            get { return deviceId; }
            set { deviceId = value; }
        }
        string command;
        public string Command
        {
            get { return command; }
            set { command = value; }
        }        
        string status;
        public string Status
        {
            get { return status; }
            set { status = value; }
        }
        DateTime date;
        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }
        /// <summary>
        /// Names the property that OldValue and NewValue belong to.
        /// </summary>
        string namePropertieChanged;
        public string NamePropertieChanged
        {
            get { return namePropertieChanged; }
            set { namePropertieChanged = value; }
        }
        string newValue;
        public string NewValue
        {
            get { return newValue; }
            set { newValue = value; }
        }
        string oldValue;
        public string OldValue
        {
            get { return oldValue; }
            set { oldValue = value; }
        }

        public bool IsUSB
        {
            get
            {
                if (DeviceId.ToUpper().IndexOf("USB") > -1) return true;
                else return false;
            }
        }
        /// <summary>
        /// Null parts are joined as empty, so a missing Command gives "Name - ".
        /// </summary>
        public override string ToString()
        {
            return Name + " - " + Command;
        }
    }  
}
