// Stand-in for the studio framework: Utils (hex colours, integer ids), EnumUtils.FromStringMap, the EnsureComponent extensions and the UniExtensions namespace.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Utils
{
	/// <summary>"RRGGBB" or "RRGGBBAA", with or without a leading '#'; anything else logs and gives white.</summary>
	public static Color HexToColor(string hex)
	{
		string h = hex == null ? "" : hex.Trim().TrimStart('#');
		uint v;
		if ((h.Length != 6 && h.Length != 8) || !uint.TryParse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v))
		{
			Debug.LogWarning("[Utils] Bad hex colour '" + hex + "'");
			return new Color(1f, 1f, 1f, 1f);
		}
		if (h.Length == 6) v = (v << 8) | 0xFF;
		return new Color(((v >> 24) & 0xFF) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
	}

	/// <summary>"RRGGBB", or "RRGGBBAA" with alpha; channels are clamped to 0..1.</summary>
	public static string ColorToHex(Color colour, bool withAlpha)
	{
		Func<float, string> b = c => ((int)Math.Round(Math.Clamp(c, 0f, 1f) * 255f)).ToString("X2");
		return b(colour.r) + b(colour.g) + b(colour.b) + (withAlpha ? b(colour.a) : "");
	}

	/// <summary>Hands out 1, 2, 3... one new id per read of _pNew.</summary>
	public class SimpleIntegerIdGenerator
	{
		private int _last;
		public int _pNew { get { return ++_last; } }
	}
}

/// <summary>Get-or-add of a component (global, so every file sees it).</summary>
public static class EnsureComponentExtensions
{
	/// <summary>The GameObject's T, added when missing; onAdded runs only for a newly added one.</summary>
	public static T EnsureComponent<T>(this GameObject gameObject, Action<T> onAdded = null) where T : Component
	{
		T component = gameObject.GetComponent<T>();
		if (component == null)
		{
			component = gameObject.AddComponent<T>();
			if (onAdded != null) onAdded(component);
		}
		return component;
	}

	public static T EnsureComponent<T>(this Component owner, Action<T> onAdded = null) where T : Component
	{
		return owner.gameObject.EnsureComponent<T>(onAdded);
	}
}

namespace EnumUtils
{
	/// <summary>Maps enum names (exact case) to values; unknown or null names give the default.</summary>
	public class FromStringMap<T> where T : struct, Enum
	{
		private readonly Dictionary<string, T> _map = new Dictionary<string, T>();
		private readonly T _default;

		public FromStringMap(T defaultValue)
		{
			_default = defaultValue;
			foreach (T value in Enum.GetValues(typeof(T))) _map[value.ToString()] = value;
		}

		public T Lookup(string name)
		{
			T value;
			return name != null && _map.TryGetValue(name, out value) ? value : _default;
		}
	}
}

namespace UniExtensions
{
	/// <summary>The game imports this namespace but uses nothing from it; a namespace needs a type to exist.</summary>
	internal static class NamespaceMarker { }
}
