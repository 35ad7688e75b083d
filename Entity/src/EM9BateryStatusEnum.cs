/*
 * Battery fault and capability bits: None is zero and every other value is a distinct power of
 * two, so the values combine.
 */
namespace Entity {
    public enum EM9BateryStatusEnum : long {
        None = 0L,
		Primary_Battery_Status_Bad = 8L,
		Primary_Battery_Status_Illegal = 128L,
		Primary_Battery_Status_Exhaustion = 256L,
		Secondary_Battery_Status_Bad = 16L,
		Secondary_Battery_Status_Illegal = 1024L,
		Secondary_Battery_Status_Exhaustion = 8192L,
		Dual_Battery_Support = 16384L,
	}
}
