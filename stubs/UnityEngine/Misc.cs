// Stand-in for Unity's engine: Debug, Input, Resources, TextAsset, PlayerPrefs, Application, Screen, LayerMask.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>Receives every log line, already tagged ("[log] ...", "[log] warning: ...", "[log] error: ..."). The host may replace it.</summary>
		public static Action<string> LogHandler = line => Console.Out.WriteLine(line);
		static void Write(string kind, object message) { LogHandler?.Invoke("[log] " + kind + (message == null ? "Null" : message.ToString())); }
		public static void Log(object message) { Write("", message); }
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("warning: ", message); }
		public static void LogError(object message) { Write("error: ", message); }
		public static void LogError(object message, Object context) { Write("error: ", message); }
		public static void LogException(Exception exception) { Write("error: ", Trim(exception)); }
		public static void LogException(Exception exception, Object context) { Write("error: ", Trim(exception)); }
		static string Trim(Exception e) { return string.Join("\n", e.ToString().Split('\n').Where(l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_")).Select(l => l.TrimEnd('\r'))); }
		static List<(Vector3, Vector3, Color)> _lines = new List<(Vector3, Vector3, Color)>();
		/// <summary>Host API: the lines drawn in the last whole frame (a line lasts one frame; durations are not kept).</summary>
		public static IList<(Vector3 start, Vector3 end, Color color)> _pLastFrameLines { get; private set; } = new List<(Vector3, Vector3, Color)>();
		internal static void NewFrame() { _pLastFrameLines = _lines; _lines = new List<(Vector3, Vector3, Color)>(); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { _lines.Add((start, end, color)); }
	}

	/// <summary>Input that the host sets (axes and buttons); everything else is quiet.</summary>
	public static class Input
	{
		static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
		static readonly HashSet<string> _held = new HashSet<string>(), _prev = new HashSet<string>(), _down = new HashSet<string>();
		public static void SetAxis(string name, float value) { _axes[name] = Mathf.Clamp(value, -1f, 1f); }
		public static void SetButton(string name, bool down) { if (down) _held.Add(name); else _held.Remove(name); }
		internal static void NewFrame()
		{
			_down.Clear();
			foreach (var b in _held) if (!_prev.Contains(b)) _down.Add(b);
			_prev.Clear(); _prev.UnionWith(_held);
		}
		public static float GetAxis(string axisName) { return _axes.TryGetValue(axisName, out var v) ? v : 0f; }
		public static bool GetButtonDown(string buttonName) { return _down.Contains(buttonName); }
	}

	public class TextAsset : Object
	{
		readonly string _text;
		public TextAsset() : this("") { }
		public TextAsset(string text) { _text = text ?? ""; }
		internal TextAsset(string name, byte[] bytes) { this.name = name; _text = System.Text.Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); }
		public string text { get { return _text; } }
		public override string ToString() { return _text; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
		/// <summary>Host API: registers a prefab (or any asset) under a Resources path. A GameObject becomes a prefab asset: it leaves the scene
		/// and runs no messages (build it inactive, register it, then SetActive(true) so that its copies are active).</summary>
		public static void RegisterPrefab(string path, Object prefab)
		{
			if (prefab is GameObject go) EngineLoop.MarkAsset(go);
			_assets[path] = prefab;
		}
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (_assets.TryGetValue(path, out var a) && a && systemTypeInstance.IsInstanceOfType(a)) return a;
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (var ext in new[] { ".json", ".txt", ".bytes" })
			{
				var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
				if (!File.Exists(file)) continue;
				var ta = new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
				_assets[path] = ta;
				return ta;
			}
			return null;
		}
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> _prefs = new Dictionary<string, object>();
		static string _file;
		/// <summary>Stand-in only: the device keeps PlayerPrefs between launches, here in the file that the start names. Its values are read now; Save writes them back.</summary>
		public static void KeepIn(string file)
		{
			_file = file;
			if (!File.Exists(file)) return;
			LitJson.JsonData saved = LitJson.JsonMapper.ToObject(File.ReadAllText(file));
			foreach (string key in saved.Keys) _prefs[key] = saved[key].IsInt ? (int)saved[key] : (object)(string)saved[key];
		}
		public static void Save() { if (_file != null) File.WriteAllText(_file, LitJson.JsonMapper.ToJson(_prefs)); }
		public static void SetInt(string key, int value) { _prefs[key] = value; }
		public static void SetString(string key, string value) { _prefs[key] = value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return _prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return _prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
	}

	public static class Application
	{
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>OpenURL and ExternalEval log what they were given (nothing is opened or run).</summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void ExternalEval(string script) { Debug.Log("ExternalEval: " + script); }
	}

	public static class Screen
	{
		public static int width { get; } = 1280;
		public static int height { get; } = 720;
	}

	public struct LayerMask
	{
		static readonly List<string> _names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
		/// <summary>Built-in layers are fixed; any other name gets the next free user layer (8..31) the first time it is asked for.</summary>
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int i = _names.IndexOf(layerName); if (i >= 0) return i;
			if (_names.Count >= 32) return -1;
			_names.Add(layerName); return _names.Count - 1;
		}
	}
}
