/*
 * String constants naming shared folder and shared printer kinds, held in a static class rather
 * than an enum.
 */
namespace Entity {
	public static class FileAndPrinterEnum {
		public const string SHARED_FOLDER = "SharedFolder";
		public const string SHARED_PRINTER = "SharedPrinter";
	}
}
