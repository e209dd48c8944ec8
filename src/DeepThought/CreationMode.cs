/*
 * Three public static integer codes, 0 to 2, named for creation modes.
 */
namespace DeepThought {
	public class CreationMode {
		public static int NO_ADD = 2;
		public static int MERGE = 1;
		public static int ADD = 0;
	}
}
