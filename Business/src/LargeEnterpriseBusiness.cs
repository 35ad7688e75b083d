/*
 * Reads enterprise custom flags and custom menu info through an ILargeEnterpriseData source and
 * applies them to the rest of the application. Flags are a long bit mask, and each CustomFlagsEnum
 * value is tested as a mask of bits. Tab and screen flags gate their children: when a parent is
 * off, its children are cleared in the flags and, if the parent is set in the policies mask, they
 * are set in a local copy of that mask. UpdateDisabledAlerts then writes the settings flags into
 * the profile, deletes status data when status display is off, and resets UpdatePreferences.
 * IsCustomFlagEnabled caches the loaded info in a static field shared by all instances.
 */
using System.Collections.Generic;
using Business.DataAccess;
using Business.DataAccess.Interfaces;
using Entity;
using System;

namespace Business
{
    public class LargeEnterpriseBusiness :
        Business<LargeEnterpriseInfo, ILargeEnterpriseData>
    {
        #region Attributes

        /// <summary>
        /// Loaded once, on the first IsCustomFlagEnabled call, and kept for every later call from
        /// any instance.
        /// </summary>
        private static LargeEnterpriseInfo leInfo = null;

        /// <summary>
        /// bk.GetCustomFlags fills this through its ref argument during GetInformation.
        /// UpdateDisabledAlerts reads it, so GetInformation must run on the same instance first, or
        /// this stays false.
        /// </summary>
        private bool hasLERegistry = false;

        #endregion

        #region Constructors
        public LargeEnterpriseBusiness()
        {
            // bk is the data source held by the base class; this constructor always uses
            // LargeEnterpriseData.
            this.bk = new LargeEnterpriseData();
        }

        /// <summary>
        /// Hands the supplied data source to the base class instead of creating a
        /// LargeEnterpriseData.
        /// </summary>
        public LargeEnterpriseBusiness(ILargeEnterpriseData data)
            : base(data) { }

        #endregion

        #region Static Methods
        /// <summary>
        /// Returns true only when every bit of flag is set in the cached flags, and also returns
        /// true when no information could be loaded.
        /// </summary>
        public static bool IsCustomFlagEnabled(CustomFlagsEnum flag)
        {
            bool response = true;

            if (leInfo == null)
            {
                leInfo = new LargeEnterpriseBusiness().GetInformation();

                // Children of disabled tabs are cleared before caching, so a child flag reads as
                // disabled whenever its tab is off.
                TreatFlagHierarchy(leInfo);
            }

            long? leInfoFlag = null;
            if (leInfo != null)
            {
                leInfoFlag = leInfo.customFlags;
                // A flag that spans several bits counts as enabled only when all of them are set.
                response = ((leInfoFlag.Value & (long)flag) == (long)flag);
            }

            return response;
        }

        /// <summary>
        /// Clears, in place on the given object, the child flags of each tab whose flag is off.
        /// Unlike UpdateDisabledAlerts, it does not touch screen alert pairs or policies.
        /// </summary>
        public static void TreatFlagHierarchy(LargeEnterpriseInfo le)
        {
            if (le != null)
            {
                long flags = le.customFlags;
                // A fresh instance is created only to reach the instance helpers
                // CreateTabsHierarchy, IsFlagEnabled and SetFlag.
                LargeEnterpriseBusiness leBusiness = new LargeEnterpriseBusiness();

                Dictionary<CustomFlagsEnum, List<CustomFlagsEnum>> tabsHierarchy = leBusiness.CreateTabsHierarchy();
                foreach (KeyValuePair<CustomFlagsEnum, List<CustomFlagsEnum>> item in tabsHierarchy)
                {
                    if (!leBusiness.IsFlagEnabled(flags, item.Key))
                    {
                        foreach (CustomFlagsEnum children in item.Value)
                        {
                            leBusiness.SetFlag(ref flags, children, false);
                        }
                    }
                }

                le.customFlags = flags;
            }
        }
        #endregion

        #region Public Methods
        public override LargeEnterpriseInfo GetInformation()
        {
            // The custom folder is read first because the custom menu is loaded only when that
            // folder is non-empty.
            string largeEnterpriseFolder = bk.GetCustomFolder();

            // Create an LE object.
            LargeEnterpriseInfo largeEnterprise = new LargeEnterpriseInfo();

            // 1. Pega as informações de Custom Flags
            largeEnterprise.customFlags = bk.GetCustomFlags(largeEnterprise, ref this.hasLERegistry);

            // Verifica se o custom menu está habilitado.
            if (!string.IsNullOrEmpty(largeEnterpriseFolder))
            {
                largeEnterprise.customMenu = bk.GetCustomMenuInfo(largeEnterpriseFolder);
            }

            return largeEnterprise;
        }

        public void UpdateDisabledAlerts(LargeEnterpriseInfo largeEnterprise)
        {
            if (largeEnterprise != null)
            {
                ProfileBusiness profileBusinessLayer = new ProfileBusiness();
                // The profile is rewritten in full only when UpdatePreferences is "1" and the last
                // GetInformation call on this instance reported a registry.
                bool updateProfile = ((profileBusinessLayer.GetProfileValue("UpdatePreferences") == "1") && (this.hasLERegistry));

                // Both masks are local copies; only flags is written back to largeEnterprise at
                // the end.
                long flags = largeEnterprise.customFlags;
                long policies = largeEnterprise.policies;

                Dictionary<CustomFlagsEnum, List<CustomFlagsEnum>> tabsHierarchy =
                    this.CreateTabsHierarchy();
                Dictionary<CustomFlagsEnum, CustomFlagsEnum> screenHierarchy =
                   this.CreateScreenAlertsHierarchy();
                // The settings list is computed from the original policies, before the loops below
                // change the local copy.
                List<CustomFlagsEnum> settingsKeys =
                    this.CreateSettingsFlags(updateProfile, largeEnterprise.policies);

                foreach (KeyValuePair<CustomFlagsEnum, List<CustomFlagsEnum>> item in tabsHierarchy)
                {
                    if (!IsFlagEnabled(flags, item.Key))
                    {
                        foreach (CustomFlagsEnum children in item.Value)
                        {
                            this.SetFlag(ref flags, children, false);
                        }

                        // When the disabled tab is enforced by policy, its children are marked as
                        // enforced in the local policies mask too.
                        if (IsFlagEnabled(policies, item.Key))
                        {
                            foreach (CustomFlagsEnum children in item.Value)
                            {
                                this.SetFlag(ref policies, children, true);
                            }
                        }
                    }
                }

                // This loop runs after the tab loop, so the tab loop's changes carry through. For
                // example, with System_ShowSystem off and enforced, System_ShowMemory is cleared
                // and enforced there, and here System_ShowMemoryAlert_SA is then cleared and
                // enforced.
                foreach (KeyValuePair<CustomFlagsEnum, CustomFlagsEnum> item in screenHierarchy)
                {
                    if (!IsFlagEnabled(flags, item.Key))
                    {
                        this.SetFlag(ref flags, item.Value, false);

                        if (IsFlagEnabled(policies, item.Key))
                        {
                            this.SetFlag(ref policies, item.Value, true);
                        }
                    }
                }

                // Only the settings flags chosen by CreateSettingsFlags are written to the
                // profile, each as "1" or "0".
                foreach (CustomFlagsEnum customFlagsEnum in settingsKeys)
                {
                    this.UpdateKeyOnProfile(customFlagsEnum, flags, profileBusinessLayer);
                }

                if (!IsFlagEnabled(flags, CustomFlagsEnum.Settings_ShowStatus))
                {
                    StatusBusiness statusBusiness = new StatusBusiness();
                    statusBusiness.Delete();
                }

                // Resetting UpdatePreferences means the full rewrite happens once per request and
                // not on every call.
                if (this.hasLERegistry)
                {
                    profileBusinessLayer.SetProfileValue("UpdatePreferences",
                                                         "0");
                }

                largeEnterprise.customFlags = flags;
            }
        }

        /// <summary>
        /// Returns a new dictionary on each call. It maps each of the four top-level tab flags to
        /// every flag shown under that tab, screens and alerts alike.
        /// </summary>
        public Dictionary<CustomFlagsEnum, List<CustomFlagsEnum>> CreateTabsHierarchy()
        {
            Dictionary<CustomFlagsEnum, List<CustomFlagsEnum>> hierarchyDict =
                new Dictionary<CustomFlagsEnum, List<CustomFlagsEnum>>();

            List<CustomFlagsEnum> listSystem = new List<CustomFlagsEnum>();
            listSystem.Add(CustomFlagsEnum.System_ShowStorageDevices);
            listSystem.Add(CustomFlagsEnum.System_ShowStorageDeviceAlert_SA);
            listSystem.Add(CustomFlagsEnum.System_ShowMemory);
            listSystem.Add(CustomFlagsEnum.System_ShowMemoryAlert_SA);
            listSystem.Add(CustomFlagsEnum.System_ShowBackup);
            listSystem.Add(CustomFlagsEnum.System_ShowBackupAlert_SA);
            listSystem.Add(CustomFlagsEnum.System_ShowRecoveryMedia);
            listSystem.Add(CustomFlagsEnum.System_ShowRecoveryMediaAlert_SA);
            listSystem.Add(CustomFlagsEnum.System_ShowSoftwareUpdates);
            listSystem.Add(CustomFlagsEnum.System_ShowSoftwareUpdateAlert_SA);
            listSystem.Add(CustomFlagsEnum.System_ShowBattery);
            listSystem.Add(CustomFlagsEnum.System_ShowBatteryAlert_SA);
            listSystem.Add(CustomFlagsEnum.System_ShowHardwareScan);
            listSystem.Add(CustomFlagsEnum.System_ShowHddHealthAlert);

            hierarchyDict.Add(CustomFlagsEnum.System_ShowSystem, listSystem);

            List<CustomFlagsEnum> listSecurity
                        = new List<CustomFlagsEnum>();

            listSecurity.Add(CustomFlagsEnum.Security_ShowVirusProtection);
            listSecurity.Add(CustomFlagsEnum.Security_ShowVirusProtectionAlert_SA);
            listSecurity.Add(CustomFlagsEnum.Security_ShowNotification);
            listSecurity.Add(CustomFlagsEnum.Security_ShowFirewall);
            listSecurity.Add(CustomFlagsEnum.Security_ShowFirewallAlert_SA);
            listSecurity.Add(CustomFlagsEnum.Security_ShowInstallUpgradeLinks);
            listSecurity.Add(CustomFlagsEnum.Security_ShowPortalLink);


            hierarchyDict.Add(CustomFlagsEnum.Security_ShowSecurity, listSecurity);

            List<CustomFlagsEnum> listHelp
                        = new List<CustomFlagsEnum>();

            listHelp.Add(CustomFlagsEnum.Checkup_ShowHardwareScan);
            listHelp.Add(CustomFlagsEnum.Checkup_ShowHardwareScanAlert_SA);
            listHelp.Add(CustomFlagsEnum.Checkup_ShowDeviceManager);
            listHelp.Add(CustomFlagsEnum.Checkup_ShowDeviceManagerAlert_SA);


            hierarchyDict.Add(CustomFlagsEnum.Checkup_ShowCheckup, listHelp);

            List<CustomFlagsEnum> listWarranty
                        = new List<CustomFlagsEnum>();

            listWarranty.Add(CustomFlagsEnum.Support_ShowExtendedWarranty);
            listWarranty.Add(CustomFlagsEnum.Support_ShowWarranty);
            listWarranty.Add(CustomFlagsEnum.Support_ShowWarrantyAlert_SA);
            listWarranty.Add(CustomFlagsEnum.Support_ShowExtendedWarrantyPortalLink);
            listWarranty.Add(CustomFlagsEnum.Support_ShowProductRegistration);
            listWarranty.Add(CustomFlagsEnum.Support_ShowProductRegistrationAlert_SA);

            hierarchyDict.Add(CustomFlagsEnum.Support_ShowSupport, listWarranty);


            return hierarchyDict;
        }

        /// <summary>
        /// Maps each of the twelve screen flags to the alert flag shown on that screen.
        /// UpdateDisabledAlerts uses it to clear an alert whose screen is off.
        /// </summary>
        public Dictionary<CustomFlagsEnum, CustomFlagsEnum> CreateScreenAlertsHierarchy()
        {
            Dictionary<CustomFlagsEnum, CustomFlagsEnum> hierarchyDict =
                new Dictionary<CustomFlagsEnum, CustomFlagsEnum>
                {
                    { CustomFlagsEnum.System_ShowStorageDevices, CustomFlagsEnum.System_ShowStorageDeviceAlert_SA },
                    { CustomFlagsEnum.System_ShowMemory, CustomFlagsEnum.System_ShowMemoryAlert_SA },
                    { CustomFlagsEnum.System_ShowBackup, CustomFlagsEnum.System_ShowBackupAlert_SA },
                    { CustomFlagsEnum.System_ShowRecoveryMedia, CustomFlagsEnum.System_ShowRecoveryMediaAlert_SA },
                    { CustomFlagsEnum.System_ShowSoftwareUpdates, CustomFlagsEnum.System_ShowSoftwareUpdateAlert_SA },
                    { CustomFlagsEnum.System_ShowBattery, CustomFlagsEnum.System_ShowBatteryAlert_SA },
                    { CustomFlagsEnum.Security_ShowVirusProtection, CustomFlagsEnum.Security_ShowVirusProtectionAlert_SA },
                    { CustomFlagsEnum.Security_ShowFirewall, CustomFlagsEnum.Security_ShowFirewallAlert_SA },
                    { CustomFlagsEnum.Checkup_ShowHardwareScan, CustomFlagsEnum.Checkup_ShowHardwareScanAlert_SA },
                    { CustomFlagsEnum.Checkup_ShowDeviceManager, CustomFlagsEnum.Checkup_ShowDeviceManagerAlert_SA },
                    { CustomFlagsEnum.Support_ShowWarranty, CustomFlagsEnum.Support_ShowWarrantyAlert_SA },
                    { CustomFlagsEnum.Support_ShowProductRegistration, CustomFlagsEnum.Support_ShowProductRegistrationAlert_SA }
                };

            return hierarchyDict;
        }

        /// <summary>
        /// Settings_CollectAnonymousStatistics and Settings_ShowWelcomeScreen are included when a
        /// full update is requested or when policy enforces that flag.
        /// </summary>
        public List<CustomFlagsEnum> CreateSettingsFlags(bool updatePreferences, long policies)
        {
            // The order is fixed, statistics then welcome screen; an empty list means no profile
            // key is written.
            List<CustomFlagsEnum> listReturn = new List<CustomFlagsEnum>();

            if (updatePreferences ||
                IsFlagEnabled(policies, CustomFlagsEnum.Settings_CollectAnonymousStatistics))
                listReturn.Add(CustomFlagsEnum.Settings_CollectAnonymousStatistics);

            if (updatePreferences ||
                IsFlagEnabled(policies, CustomFlagsEnum.Settings_ShowWelcomeScreen))
                listReturn.Add(CustomFlagsEnum.Settings_ShowWelcomeScreen);

            return listReturn;
        }

        public bool IsFlagEnabled(long flags,
                                  CustomFlagsEnum selectedFlag)
        {
            bool isEnabled = false;

            long flag = (long)selectedFlag;

            // A selectedFlag with value zero always reports enabled, since flags & 0 equals 0.
            if ((flags & flag) == flag)
            {
                isEnabled = true;
            }

            return isEnabled;
        }

        public void SetFlag(ref long flags,
                            CustomFlagsEnum selectedFlag,
                            bool flagValue)
        {
            long flag = (long)selectedFlag;

            // XOR flips the bits only when the current state differs from flagValue. For example,
            // with flags 0b0110, a flag of 0b0010 and flagValue false, the flag is set, so the
            // result is 0b0100; called again, nothing changes.
            if (flagValue == !((flags & flag) == flag))
            {
                flags = flags ^ flag;
            }
        }

        public void UpdateKeyOnProfile(CustomFlagsEnum flag,
                                       long flags,
                                       ProfileBusiness profileBusiness)
        {
            string profileKey = GetProfileKey(flag);
            string value = IsFlagEnabled(flags, flag) ? "1" : "0";

            // One flag can map to several profile names joined by '|', and each of them receives
            // the same value.
            string[] profileKeyParts = profileKey.Split('|');

            foreach (string profileKehPart in profileKeyParts)
            {
                profileBusiness.SetProfileValue(profileKehPart,
                                                value);
            }
        }

        public string GetProfileKey(CustomFlagsEnum flag)
        {
            // Any flag that is not listed below returns an empty string.
            string profileKey = string.Empty;

            switch (flag)
            {
                case CustomFlagsEnum.System_ShowStorageDeviceAlert_SA:
                    profileKey = "AlertHDFreeSpace";
                    break;
                case CustomFlagsEnum.System_ShowMemoryAlert_SA:
                    profileKey = "AlertMemoryPerformance";
                    break;
                case CustomFlagsEnum.System_ShowBackupAlert_SA:
                    profileKey = "AlertBackupPerformance";
                    break;
                case CustomFlagsEnum.System_ShowRecoveryMediaAlert_SA:
                    profileKey = "AlertRecoveryMediaPerformance";
                    break;
                case CustomFlagsEnum.System_ShowSoftwareUpdateAlert_SA:
                    // This is the only mapping with two profile keys; UpdateKeyOnProfile splits
                    // them on '|'.
                    profileKey = "AlertSoftwareUpdatePerformance_WU|AlertSoftwareUpdatePerformance_TVSU";
                    break;
                case CustomFlagsEnum.System_ShowBatteryAlert_SA:
                    profileKey = "AlertBatteryPerformance";
                    break;
                case CustomFlagsEnum.Security_ShowVirusProtectionAlert_SA:
                    profileKey = "AlertVirusProtectionPerformance";
                    break;
                case CustomFlagsEnum.Security_ShowFirewallAlert_SA:
                    profileKey = "AlertFirewallPerformance";
                    break;
                case CustomFlagsEnum.Checkup_ShowHardwareScanAlert_SA:
                    profileKey = "AlertDiagnosticPerformance";
                    break;
                case CustomFlagsEnum.Checkup_ShowDeviceManagerAlert_SA:
                    profileKey = "AlertDeviceManager";
                    break;
                case CustomFlagsEnum.Support_ShowWarrantyAlert_SA:
                    profileKey = "AlertWarrantyPerformance";
                    break;
                case CustomFlagsEnum.Support_ShowProductRegistrationAlert_SA:
                    profileKey = "AlertProductRegistrationPerformance";
                    break;
                case CustomFlagsEnum.Settings_CollectAnonymousStatistics:
                    profileKey = "AlertStatisticsEvritra";
                    break;
                case CustomFlagsEnum.Settings_ShowWelcomeScreen:
                    profileKey = "ShowWelcome";
                    break;
            }

            return profileKey;
        }
        #endregion

    }


}
