/*
 * Two public static integer codes, 0 and 1, named for change modes.
 */
namespace DeepThought {
	public class ChangeMode {
		public static int CHANGE = 0;
		public static int NO_CHANGE = 1;
	}
}
