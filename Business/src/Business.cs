using PostSharp.Aspects;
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

        Entity.Alert GetMainAlert(List<Entity.Alert> alerts);
    }

    /// <summary>
    /// Base of the business classes: holds the data-access object in bk. The parameterless
    /// constructor leaves bk unset, since each subclass's own () constructor creates its data
    /// object; the other constructor takes one from the caller (a test mock, for instance).
    /// </summary>
    public abstract class Business<TInfo, TData> : IBusiness where TData : IData
    {
        protected TData bk;

        protected Business() { }

        protected Business(TData data)
        {
            this.bk = data;
        }

        public abstract TInfo GetInformation();

        /// <summary>
        /// The custom flag that controls this component. The default, 0, names no flag, and a
        /// flag of 0 always counts as enabled.
        /// </summary>
        public virtual CustomFlagsEnum GetFlag()
        {
            return default(CustomFlagsEnum);
        }

        /// <summary>
        /// The alert to show among the given ones; by default the component has none.
        /// </summary>
        public virtual Entity.Alert GetMainAlert(List<Entity.Alert> alerts)
        {
            return null;
        }

        /// <summary>
        /// Valid while the enterprise customization leaves this component's flag enabled.
        /// </summary>
        public virtual bool IsValid()
        {
            return LargeEnterpriseBusiness.IsCustomFlagEnabled(GetFlag());
        }

        public bool IsThinkPad()
        {
            return bk.IsThinkPad();
        }

        public bool IsIdea()
        {
            return bk.IsIdea();
        }

        public CPUArchitectureEnum GetCPUArchitecture()
        {
            return InitialValuesBusiness.Is64BitOperatingSystem ? CPUArchitectureEnum.OS_64_Bits : CPUArchitectureEnum.OS_32_Bits;
        }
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
