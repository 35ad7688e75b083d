/*
 * Names three alert levels as string constants, inlined into callers.
 */
namespace Entity
{
    public static class AlertType
    {
        public const string NONE = "None";
        public const string CRITICAL = "Critical";
        public const string NON_CRITICAL = "NonCritical";
    }
}
