/*
 * Holds one uppercase, space-free string constant for a machine type.
 */
namespace Entity {

	public static class MachineTypeExtension {
		public const string THINK_PAD_EDGE = "THINKPADEDGE"; 
	}
}
