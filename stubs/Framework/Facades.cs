// Stand-in for the studio framework: Facades<T> (one registered instance per facade type) and Facades.Instance.Get<T>().
using System;

/// <summary>Registry of the one live facade of type T. Register(null) clears it.</summary>
public static class Facades<T> where T : class
{
	private static T _instance;

	/// <summary>The registered facade, or null when none is registered or it was destroyed.</summary>
	public static T Instance
	{
		get
		{
			UnityEngine.Object unityObject = _instance as UnityEngine.Object;
			if (unityObject is not null && unityObject == null) _instance = null;
			return _instance;
		}
	}

	public static void Register(T facade) { _instance = facade; }
}

/// <summary>Non-generic access to the same registry.</summary>
public class Facades
{
	private static readonly Facades _instance = new Facades();
	public static Facades Instance { get { return _instance; } }

	public T Get<T>() where T : class { return Facades<T>.Instance; }
}
