/*
 * Fingerprint sensor kinds as int codes, where zero means no sensor.
 */
namespace Entity {
	public enum FingerPrintSensorEnum : int {
		No_Sensor	= 0,
		Validity	= 1,
		Authentec	= 2
	}
}
