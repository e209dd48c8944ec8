// Stand-in for Code Stage's Anti-Cheat Toolkit: ObscuredString (a string kept hidden in memory; here kept plainly).
namespace CodeStage.AntiCheat.ObscuredTypes
{
	public sealed class ObscuredString
	{
		private readonly string _value;

		private ObscuredString(string value) { _value = value; }

		public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString(value); }

		public static implicit operator string(ObscuredString value) { return value == null ? null : value._value; }
	}
}
