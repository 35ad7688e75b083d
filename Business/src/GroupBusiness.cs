/*
 * Returns the name of the built-in local Users group by looking it up in WMI through its
 * well-known SID, which is the same on every system whatever the group is called.
 */
using System.Management;

namespace Business
{
    using Util;

    public static class GroupBusiness
    {
        /// <summary>
        /// O SID (Security IDentifier) para o grupo de Usuários.
        /// </summary>
        private static string USERS_GROUP_SID = "S-1-5-32-545";

        private static string DEFAULT_USER_GROUP_NAME = "Users";

        public static string GetUsersGroupName()
        {
            string returnName = string.Empty;
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2",
    "SELECT Name FROM Win32_Group " + "WHERE LocalAccount = True AND SID = '" + USERS_GROUP_SID + "'");

                // Only the first matching group is used. When the query finds none, the result
                // stays empty; the default "Users" name is returned only when the query throws.
                foreach (var group in searcher.Get())
                {
                    returnName = Util.GetValue(group["Name"]);
                    break;
                }
            }
            catch
            {
                returnName = DEFAULT_USER_GROUP_NAME;
            }
            return returnName;
        }
    }
}
