/*
 * Holds battery text keys as string constants and battery states as an enum. The two are separate
 * types, and nothing here maps one to the other.
 */
namespace Entity
{
    public static class BatteryDescriptionEnum
    {
        public const string SOFTWARE_NOT_INSTALLED = "BatterySoftwareNotInstalled";
        public const string NOT_DETERMINED = "BatteryNotDetermined";
        public const string FAIR = "BatteryConditionValueFair";
        public const string POOR = "BatteryConditionValuePoor";
        public const string DAMAGED = "BatteryConditionValueDamage";
        public const string UNAUTHORIZED = "BatteryConditionValueUnauthorized";
        public const string WEAK = "BatteryConditionValueWeak";
        public const string INVALID = "BatteryAlertInvalid";
    }

    /// <summary>
    /// Members are numbered implicitly from 0: Poor is 0, Good is 2 and GetInformationTimeOut is
    /// 19. Inserting or reordering members shifts every later number, which breaks any value stored
    /// or cast as an integer.
    /// </summary>
    public enum BatteryStatusEnum
    {
        Poor,
        Fair,
        Good,
        Invalid,
        Damage,
        Weak,
        Normal,
        Unauthorized,
        Not_Installed,
        Not_Determined,
        None,
        Unknown,
        NotInstalledOrUnRecognized,
        RecommendedToReplace,
        Red,
        Green,
        NotEvritraEquipment,
        ConnectedACAdapter,
        BatteryCharging,
        GetInformationTimeOut,
    }
}
