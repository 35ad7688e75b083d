/*
 * Defines a 64-bit bit mask of display and settings switches, grouped by name prefix into System,
 * Security, Checkup, Support and Settings. Each member is a single distinct power of two, so any
 * set of switches can be OR-ed into one long.
 */
namespace Entity {
	/// <summary>
	/// The long base is needed because the members from Support_ShowProductRegistrationAlert_SA
	/// (2^31) upward exceed the int range. There is no zero member, so an empty mask has no name.
	/// </summary>
	public enum CustomFlagsEnum : long {
		System_ShowBackup = 1L,
		System_ShowBackupAlert_SA = 2L,
		System_ShowBattery = 4L,
		System_ShowBatteryAlert_SA = 8L,
		System_ShowFilePrinter = 16L,
		System_ShowMemory = 32L,
		System_ShowMemoryAlert_SA = 64L,
		System_ShowRecoveryMedia = 128L,
		System_ShowRecoveryMediaAlert_SA = 256L,
		System_ShowSoftwareUpdates = 512L,
		System_ShowSoftwareUpdateAlert_SA = 1024L,
		System_ShowStorageDevices = 2048L,
		System_ShowStorageDeviceAlert_SA = 4096L,
		System_ShowSystem = 8192L,
		System_ShowSystemInformation = 16384L,
		Security_ShowFingerprint = 32768L,
		Security_ShowFirewall = 65536L,
		Security_ShowFirewallAlert_SA = 131072L,
		Security_ShowInternetConnection = 262144L,
		Security_ShowPassword = 524288L,
		Security_ShowSecurity = 1048576L,
		Security_ShowVirusProtection = 2097152L,
		Security_ShowVirusProtectionAlert_SA = 4194304L,
		Checkup_ShowCheckup = 8388608L,
		Checkup_ShowDeviceManager = 16777216L,
		Checkup_ShowDeviceManagerAlert_SA = 33554432L,
		Checkup_ShowHardwareScan = 67108864L,
		Checkup_ShowHardwareScanAlert_SA = 134217728L,
		Support_ShowAccessOnline = 268435456L,
		Support_ShowConfigurationHistory = 536870912L,
		Support_ShowProductRegistration = 1073741824L,
		Support_ShowProductRegistrationAlert_SA = 2147483648L,
		Support_ShowSupport = 4294967296L,
		Support_ShowWarranty = 8589934592L,
		Support_ShowWarrantyAlert_SA = 17179869184L,
		Settings_CollectAnonymousStatistics = 34359738368L,
		Settings_AutoUpdateApp = 68719476736L,
		Settings_ShowAlertsOnWindowsTaskbar = 137438953472L,
		Settings_ShowSettings = 274877906944L,
		Settings_ShowWelcomeScreen = 549755813888L,
		/// <summary>
		/// Bits from 2^40 onward continue after the Settings group, so a name prefix does not map
		/// to a contiguous bit range. For example, System_ShowBackup | System_ShowHardwareScan is 1
		/// + 1099511627776.
		/// </summary>
		System_ShowHardwareScan = 1099511627776L,
		System_ShowHddHealthAlert = 2199023255552L,
		Security_ShowNotification = 4398046511104L,
		Security_ShowInstallUpgradeLinks = 8796093022208L,
		Security_ShowPortalLink = 17592186044416L,
		Support_ShowExtendedWarranty = 35184372088832L,
		Support_ShowExtendedWarrantyPortalLink = 70368744177664L,
		Settings_ShowStatus = 140737488355328L,
	}
}
