using PostSharp.Aspects;
using PostSharp.Extensibility;
using System.Collections.Generic;
using Entity;
using System.Management;
using Microsoft.Win32;
using WindowsRegistry;
using Business.DataAccess.Interfaces;
using Business.DataAccess;

namespace Business
{
    public interface IBusiness 
    {
        bool IsValid();

        Alert GetMainAlert(List<Alert> alerts);
    }

    public enum LogonProvider
    {
        LOGON32_PROVIDER_DEFAULT = 0
    }

    /// <summary>
    /// The values follow the Win32 LogonUser constants, so they can be cast and passed unchanged.
    /// The values 1 and 6 are not defined here.
    /// </summary>
    public enum LogonType
    {
        LOGON32_LOGON_INTERACTIVE = 2,
        LOGON32_LOGON_NETWORK = 3,
        LOGON32_LOGON_BATCH = 4,
        LOGON32_LOGON_SERVICE = 5,
        LOGON32_LOGON_UNLOCK = 7,
        LOGON32_LOGON_NETWORK_CLEARTEXT = 8,
        LOGON32_LOGON_NEW_CREDENTIALS = 9
    }

  
}
