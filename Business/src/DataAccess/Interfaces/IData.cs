/*
 * Declares the data-access contracts that the business classes reach through their bk field. IData
 * carries the four machine-kind checks, and every other interface here extends it with the reads
 * and writes for one area, such as backup, battery, memory, status or warranty. Because
 * Business<TInfo, TData> requires TData : IData, any of these interfaces can serve as its data
 * type. The base class's IsThinkPad and IsIdea calls then go straight to whichever implementation
 * was supplied.
 */
using System;
using System.Collections.Generic;
using Entity;

namespace Business.DataAccess.Interfaces
{
    public interface IAntivirusData : IData
    {
        List<AntiVirus> GetAntivirusData();
    }

    public interface IBackupData : IData
    {
        WindowsBackupInfo GetWindowsBackupInfo();
        EvritraBackupInfo GetRnRInformation();
        bool FileHistoryEnabled(bool isWin8, bool is64BitOS);
        string GetOneKeyRecoveryPath(string onekeyRegistryKey);
        bool IsUsingAnotherTool();
    }

    public interface IBatteryData : IData
    {
        List<BatteryInfo> GetThinkBatteryInfo(bool isInstalledPM);
        List<BatteryInfo> GetIdeaBatteryInfo();
        string GetPMInstallPath();
        string GetEM9Path(string path);
        long GetIdeaEM9BatteryStatus(string path);
        void PopulateBatteryWarrantyFromCache(BatteryInfo battery);
    }

    /// <summary>
    /// The common base. Business calls IsThinkPad and IsIdea on it directly, and IsNotebook and
    /// IsEdge are available to every derived contract as well.
    /// </summary>
    public interface IData
    {
        bool IsThinkPad();
        bool IsIdea();
        bool IsNotebook();
        bool IsEdge();
    }

    public interface IDeviceManagerData : IData
    {
        List<DeviceManagerInfo> GetDeviceManager();
    }

    public interface IFileAndPrinterData : IData
    {
        List<SharedObjectInfo> GetSharedFolders();
        List<SharedObjectInfo> GetSharedPrinters();
        SharedObjectInfo RemoveShare(string sharedObjectName);
    }

    public interface IFingerPrintData : IData
    {
        FingerprintInfo GetFingerPrintSoftwarePathForThinkValidity();
        FingerprintInfo GetFingerPrintForThinkAuthentec();
        FingerprintInfo GetFingerPrintForEdgeValidity();
        FingerprintInfo GetFingerPrintSoftwarePathForEdgeAuthentec();
        FingerPrintSensorEnum GetSensor();
        string[] GetSubKeyNames();
    }
   
    public interface IFirewallData : IData
    {
        bool FireWallEnabled();
    }

    /// <summary>
    /// Each method takes an InitialValuesInfo and returns one, so the signatures allow the steps to
    /// be chained by passing the result of one call into the next.
    /// </summary>
    public interface IInitialValuesData : IData
    {
        InitialValuesInfo GetCurrentConfigs(InitialValuesInfo info);
        InitialValuesInfo GetOS(InitialValuesInfo info);
        InitialValuesInfo GetProductInfo(InitialValuesInfo info);
        InitialValuesInfo GetSerialNumber(InitialValuesInfo info);
        InitialValuesInfo GetDataFromSettingsXML(InitialValuesInfo info);
        InitialValuesInfo GetDataFromBIOS(InitialValuesInfo info);
    }

    public interface IInternetConnectionData : IData
    {
        List<InternetConnection> GetInternetConnections();
        bool IsConnectedToInternet();
        string GetAccessConnectionPath();
    }

    /// <summary>
    /// GetCustomFlags returns the flags as a long and also reports a second result through
    /// hasLERegistry. That parameter is passed by ref, so the implementation can overwrite the
    /// caller's variable, which must be definitely assigned before the call.
    /// </summary>
    public interface ILargeEnterpriseData : IData
    {
        string GetCustomFolder();
        long GetCustomFlags(LargeEnterpriseInfo info, ref bool hasLERegistry);
        CustomMenuInfo GetCustomMenuInfo(string customFolderPath);
    }

    public interface IMemoryData : IData
    {
        long GetMaxMemory();
        IEnumerable<PhysicalMemoryArrayInfo> GetPhysicalMemoryArrays();
        IEnumerable<PhysicalMemoryInfo> GetPhysicalMemoryList();
        IEnumerable<string> GetEventAlertsMemory();
    }

    public interface IPasswordData : IData
    {
        bool GetScreenSaverActiveSecure();
        bool GetScreenSaverActive();
    }

    public interface IProcessorData : IData
    {
        List<CPUInfo> GetCPU();
    }

    /// <summary>
    /// IsConnectedToInternet has the same signature here and in IInternetConnectionData, so a
    /// single public method on a class that implements both satisfies both contracts.
    /// </summary>
    public interface IProductRegistrationData : IData
    {
        string GetMachineRegistrationDate(string serialNumber);
        System.Net.HttpStatusCode GetOnlineRegisterResponseStatus(string serialNumber);
        bool IsConnectedToInternet();
        bool MetroAppInstaled();
    }

    /// <summary>
    /// IProfileData, ISettingsData and IStatusData each declare GetInformation with a different
    /// return type. A class implementing two of them would therefore need an explicit interface
    /// implementation for at least one.
    /// </summary>
    public interface IProfileData : IData
    {
        ProfileInfo GetInformation();
        string GetProfileValue(string key);
        void SetProfileValue(string key, string value);
        void SaveProfileInfo(ProfileInfo profile);
    }

    public interface ISettingsData : IData
    {
        SettingsInfo GetInformation();
        string GetSettingsValue(string key);
        void SetSettingsValue(string key, string value);
    }

    public interface ISoftwareUpdateData : IData
    {
        SoftwareUpdatesInfo GetWindowsUpdateInformation();
        SoftwareUpdatesInfo GetTVSUInformation(SoftwareUpdatesInfo softwareUpdateInfo);
        DateTime GetWindowsLastUpdate();
    }

    /// <summary>
    /// Entries are read one at a time by id or as a whole list. They are saved either singly
    /// through SetStatusValue or as a list through SaveStatusInfo.
    /// </summary>
    public interface IStatusData : IData
    {
        List<StatusInfo> GetInformation();
        void CopyTempFile();
        StatusInfo GetStatusValue(string id);
        List<StatusInfo> NewStatusList();
        void SetStatusValue(StatusInfo status);
        void SaveStatusInfo(List<StatusInfo> listStatus);
        void Delete();
    }

    public interface IStorageDeviceData : IData
    {
        List<StorageDeviceInfo> GetStorageDevice();
        List<LogicalDiskInfo> GetLogicalDisk(StorageDeviceInfo storageDevice);
        IEnumerable<SystemVolumeInfo> GetVolumes();
    }

    /// <summary>
    /// A warranty comes either from the server or from a cache. HasCachedWarranty lets a caller
    /// check the cache before calling GetWarrantyFromCache, and CacheWarrantyData and
    /// SaveOnSettings store a WarrantyInfo through two separate calls.
    /// </summary>
    public interface IWarrantyData : IData
    {
        WarrantyInfo GetWarrantyFromEvritraServer();
        bool HasCachedWarranty();
        WarrantyInfo GetWarrantyFromCache();
        void CacheWarrantyData(WarrantyInfo warranty);
        void SaveOnSettings(WarrantyInfo warranty);
    }
}
