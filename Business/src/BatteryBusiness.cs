using System.Collections.Generic;
using Entity;
using Business.DataAccess;
using Business.DataAccess.Interfaces;

namespace Business
{
    /// <summary>
    /// The batteries, each with the alert its state calls for. Idea machines are read through Energy
    /// Management, or through the EM9 tool's status word when that reading finds no software; the
    /// others through the power manager.
    /// </summary>
    public class BatteryBusiness : Business<List<BatteryInfo>, IBatteryData>
    {
        /// <summary>
        /// The keys whose INSTALLPATH holds the EM9 tool, tried in order.
        /// </summary>
        private static readonly string[] EM9_KEYS = { @"SOFTWARE\Evritra\Energy Manager", @"SOFTWARE\Wow6432Node\Evritra\Energy Manager" };

        public BatteryBusiness()
        {
            bk = new BatteryData();
        }

        public BatteryBusiness(IBatteryData data) : base(data) { }

        public override List<BatteryInfo> GetInformation()
        {
            List<BatteryInfo> batteries;
            if (bk.IsIdea())
            {
                batteries = bk.GetIdeaBatteryInfo();
                if (batteries == null || !batteries.Exists(b => b.BatterySoftwareInstaled == "true"))
                {
                    string em9 = null;
                    foreach (string key in EM9_KEYS)
                        em9 = em9 ?? bk.GetEM9Path(key);
                    if (em9 != null)
                        batteries = GetEM9Batteries(em9);
                }
            }
            else
                batteries = bk.GetThinkBatteryInfo(IsInstalledPM(bk));

            batteries = batteries ?? new List<BatteryInfo>();
            batteries.ForEach(SetAlert);
            return batteries;
        }

        /// <summary>
        /// The main battery, and the second one when the word announces dual support.
        /// </summary>
        private List<BatteryInfo> GetEM9Batteries(string em9)
        {
            long status = bk.GetIdeaEM9BatteryStatus(em9);
            List<BatteryInfo> batteries = new List<BatteryInfo> { EM9Battery("main", status, EM9BateryStatusEnum.Primary_Battery_Status_Bad, EM9BateryStatusEnum.Primary_Battery_Status_Illegal, EM9BateryStatusEnum.Primary_Battery_Status_Exhaustion) };
            if ((status & (long)EM9BateryStatusEnum.Dual_Battery_Support) != 0)
                batteries.Add(EM9Battery("second", status, EM9BateryStatusEnum.Secondary_Battery_Status_Bad, EM9BateryStatusEnum.Secondary_Battery_Status_Illegal, EM9BateryStatusEnum.Secondary_Battery_Status_Exhaustion));
            foreach (BatteryInfo battery in batteries)
            {
                battery.SoftwarePath = em9;
                bk.PopulateBatteryWarrantyFromCache(battery);
            }
            return batteries;
        }

        /// <summary>
        /// A damaged battery outranks an unauthorized one, which outranks a weak one.
        /// </summary>
        private static BatteryInfo EM9Battery(string batteryNo, long status, EM9BateryStatusEnum bad, EM9BateryStatusEnum illegal, EM9BateryStatusEnum exhaustion)
        {
            BatteryStatusEnum condition = (status & (long)bad) != 0 ? BatteryStatusEnum.Damage
                : (status & (long)illegal) != 0 ? BatteryStatusEnum.Unauthorized
                : (status & (long)exhaustion) != 0 ? BatteryStatusEnum.Weak : BatteryStatusEnum.Normal;
            return new BatteryInfo { BatteryNo = batteryNo, Condition = condition, BatterySoftwareInstaled = "true", ValidWarranty = "false", OriginalBattery = "false" };
        }

        /// <summary>
        /// Without the battery software nothing else is known, so that is the only alert; then a
        /// battery not made by the vendor; then its condition. Good or absent batteries get none.
        /// </summary>
        private static void SetAlert(BatteryInfo battery)
        {
            string description = null;
            string type = AlertType.CRITICAL;
            if (battery.BatterySoftwareInstaled != "true")
            {
                // A reading without software has no condition: the default would read as Poor.
                battery.BatterySoftwareInstaled = "false";
                battery.Condition = BatteryStatusEnum.None;
                description = BatteryDescriptionEnum.SOFTWARE_NOT_INSTALLED;
                type = AlertType.NON_CRITICAL;
            }
            else if (battery.IsEvritraBattery == "false" || battery.Condition == BatteryStatusEnum.NotEvritraEquipment || battery.Condition == BatteryStatusEnum.Invalid)
                description = BatteryDescriptionEnum.INVALID;
            else
                switch (battery.Condition)
                {
                    case BatteryStatusEnum.Poor:
                    case BatteryStatusEnum.Red:
                        description = BatteryDescriptionEnum.POOR; break;
                    case BatteryStatusEnum.Damage:
                        description = BatteryDescriptionEnum.DAMAGED; break;
                    case BatteryStatusEnum.Unauthorized:
                        description = BatteryDescriptionEnum.UNAUTHORIZED; break;
                    case BatteryStatusEnum.Fair:
                    case BatteryStatusEnum.RecommendedToReplace:
                        description = BatteryDescriptionEnum.FAIR; type = AlertType.NON_CRITICAL; break;
                    case BatteryStatusEnum.Weak:
                        description = BatteryDescriptionEnum.WEAK; type = AlertType.NON_CRITICAL; break;
                    case BatteryStatusEnum.Not_Determined:
                    case BatteryStatusEnum.Unknown:
                        description = BatteryDescriptionEnum.NOT_DETERMINED; type = AlertType.NON_CRITICAL; break;
                }

            battery.Alert = description == null ? null : new Entity.Alert
            {
                Id = AlertCategoryType.BATTERY,
                Title = "BatteryAlertTitle",
                Category = AlertCategoryType.BATTERY,
                Module = "batteryScreen",
                Menu = ButtonIdentifier.system.ToString(),
                ImgToken = AlertImage.BATTERY,
                Ignored = false,
                Visible = true,
                Type = type,
                Description = description
            };
        }

        private static bool IsInstalledPM(IBatteryData data)
        {
            return !string.IsNullOrEmpty(data.GetPMInstallPath());
        }

        public static bool IsInstalledPM()
        {
            return IsInstalledPM(new BatteryData());
        }

        /// <summary>
        /// The power manager's batteries as they are read, one row each.
        /// </summary>
        public static List<Dictionary<string, string>> GetBatteryData()
        {
            return SystemInfo.Rows.Table(new BatteryData().GetThinkBatteryInfo(true));
        }

        public static List<Dictionary<string, string>> GetBatteryDataIdea()
        {
            return SystemInfo.Rows.Table(new BatteryData().GetIdeaBatteryInfo());
        }

        /// <summary>
        /// WMIController.GetBatteryData reads the 32-bit process's rows as text with every ':'
        /// removed, so the drive colon of SoftwarePath is put back.
        /// </summary>
        public static void WorkarroundPathSoftware(List<Dictionary<string, string>> table)
        {
            string path;
            foreach (Dictionary<string, string> row in table)
                if (row.TryGetValue("SoftwarePath", out path) && !string.IsNullOrEmpty(path))
                    row["SoftwarePath"] = BatteryData.FixPath(path);
        }
    }
}
