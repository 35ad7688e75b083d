using System.Collections.Generic;

namespace Business
{
    using Util;

    /// <summary>
    /// Dictionary face of DeviceManagerBusiness for the controllers and the device-manager alert.
    /// </summary>
    public static class ManagerDeviceBusiness
    {
        /// <summary>
        /// One entry per device with a problem, keyed by DeviceManagerInfo's property names; empty
        /// when every device works.
        /// </summary>
        public static List<Dictionary<string, string>> GetDeviceManager()
        {
            return Util.ConvertToListDictionary(new DeviceManagerBusiness().GetInformation());
        }
    }
}
