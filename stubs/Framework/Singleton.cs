// Stand-in for the studio framework: MirevexEngine.Singleton<T> (a holder for the one live instance; a struct, so an unset static field works).
namespace MirevexEngine
{
	public struct Singleton<T> where T : class
	{
		private T _instance;

		/// <summary>The held instance, or null (also once a held Unity object is destroyed).</summary>
		public T _pInstance
		{
			get
			{
				UnityEngine.Object unityObject = _instance as UnityEngine.Object;
				return (unityObject is not null && unityObject == null) ? null : _instance;
			}
		}

		public bool _pExists { get { return _pInstance != null; } }

		public void Set(T instance)
		{
			if (_pExists && !ReferenceEquals(_instance, instance))
				UnityEngine.Debug.LogWarning("[Singleton] Replacing the " + typeof(T).Name + " instance");
			_instance = instance;
		}

		/// <summary>Clears the holder only when it holds this instance.</summary>
		public void Unset(T instance)
		{
			if (ReferenceEquals(_instance, instance)) _instance = null;
		}
	}
}
