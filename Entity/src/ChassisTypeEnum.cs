/*
 * Chassis kinds as const strings, inlined into any caller at compilation.
 */
namespace Entity
{
    public static class ChassisTypeEnum
    {
        public const string DESKTOP = "Desktop";
        public const string NOTEBOOK = "Portable";
        public const string OLD_EVRITRA = "OldEvritra";
    }
}
