// Stand-in for the studio framework: MirevexEngine.AutoEvent and its generic forms (a callback list raised by OnEvent).
using System;

namespace MirevexEngine
{
	public class AutoEvent
	{
		public Action _pCallbacks { get; set; }
		public void OnEvent() { if (_pCallbacks != null) _pCallbacks(); }
	}

	public class AutoEvent<T1>
	{
		public Action<T1> _pCallbacks { get; set; }
		public void OnEvent(T1 a) { if (_pCallbacks != null) _pCallbacks(a); }
	}

	public class AutoEvent<T1, T2>
	{
		public Action<T1, T2> _pCallbacks { get; set; }
		public void OnEvent(T1 a, T2 b) { if (_pCallbacks != null) _pCallbacks(a, b); }
	}

	public class AutoEvent<T1, T2, T3>
	{
		public Action<T1, T2, T3> _pCallbacks { get; set; }
		public void OnEvent(T1 a, T2 b, T3 c) { if (_pCallbacks != null) _pCallbacks(a, b, c); }
	}
}
