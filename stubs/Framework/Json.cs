// Stand-in for the studio framework: the LitJson extension methods (LoadJson, TryGet, TryGetInt) and JsonLoader.
using System;
using LitJson;
using UnityEngine;

/// <summary>Extension methods on LitJson data (global, so any file that uses LitJson sees them).</summary>
public static class JsonDataExtensions
{
	/// <summary>Parses JSON text; blank text gives null, bad JSON is logged and gives null.</summary>
	public static JsonData LoadJson(this string text)
	{
		if (string.IsNullOrEmpty(text) || text.Trim().Length == 0) return null;
		try { return JsonMapper.ToObject(text); }
		catch (JsonException e) { Debug.LogError("[JsonData] Failed to parse JSON: " + e.Message); return null; }
	}

	/// <summary>The member named key of an object, or null (also for null data, non-objects and JSON null).</summary>
	public static JsonData TryGet(this JsonData data, string key)
	{
		if (data == null || !data.IsObject || key == null || !data.ContainsKey(key)) return null;
		return data[key];
	}

	/// <summary>As TryGet, and null unless the member is of the given type.</summary>
	public static JsonData TryGet(this JsonData data, string key, JsonType type)
	{
		JsonData value = data.TryGet(key);
		return value != null && value.GetJsonType() == type ? value : null;
	}

	/// <summary>The member as an int (whole numbers only), or defaultValue.</summary>
	public static int TryGetInt(this JsonData data, string key, int defaultValue)
	{
		JsonData value = data.TryGet(key);
		if (value == null) return defaultValue;
		if (value.IsInt) return (int)value;
		if (value.IsLong && (long)value >= int.MinValue && (long)value <= int.MaxValue) return (int)(long)value;
		if (value.IsDouble && Math.Floor((double)value) == (double)value) return (int)(double)value;
		return defaultValue;
	}
}

/// <summary>Loads a JSON text asset by name through Resources.</summary>
public static class JsonLoader
{
	public static JsonData data(string name)
	{
		TextAsset asset = Resources.Load(name) as TextAsset;
		if (asset == null) { Debug.LogError("[JsonLoader] No JSON resource '" + name + "'"); return null; }
		return asset.text.LoadJson();
	}
}
