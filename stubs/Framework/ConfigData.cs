// Stand-in for the studio framework: ConfigData (walks JSON into an ITarget by paths, typed readers, writes config back from a schema).
using System;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;

/// <summary>
/// Config reading and writing. ReadConfig walks a JSON tree and hands every leaf to the target as
/// SetValue(path, value), where path holds the keys from the target's root ("turnSample.speed" for
/// {"turnSample":{"speed":1}}). An array gives SetArrayLength(path, count), then each element is an
/// element of its own ("levels", "0"; its _pIndices entry holds 0). Before an object or array child is
/// read, GetTarget(childPath) picks who reads it: the same target (paths stay full), another target
/// (it gets paths relative to the child, wrapped in its own BeginRead/EndRead with an empty path), or
/// null (the child is skipped). The parent gets BeginRead/EndRead(childPath) around each such child,
/// and the root read is wrapped in BeginRead/EndRead with an empty path. A primitive root is one
/// SetValue with an empty path.
/// WriteConfig walks a schema, a small JSON-schema subset: {"type":"object","properties":{...}},
/// {"type":"array","items":{...}}, leaves with any other type, and {"$ref":"id"} resolved through
/// ISchemas.GetSubSchema(id) (or "#/definitions/id" from the main schema). Each leaf asks the target
/// GetValue(path); null values are left out.
/// </summary>
public static class ConfigData
{
	public interface IPath
	{
		IList<string> _pElements { get; }
		/// <summary>Per element: the array index when that element is an array index, else null.</summary>
		IList<int?> _pIndices { get; }
		string _pFullPath { get; }
		/// <summary>Elements from start on; count -1 takes the rest.</summary>
		IPath Subpath(int start, int count = -1);
	}

	public interface ITarget
	{
		void SetValue(IPath path, JsonData valueData);
		JsonData GetValue(IPath path);
		void SetArrayLength(IPath path, int length);
		int GetArrayLength(IPath path);
		void BeginRead(IPath path);
		void EndRead(IPath path);
		ITarget GetTarget(IPath path);
	}

	public interface ISchemas
	{
		JsonData _pMainSchema { get; }
		JsonData GetSubSchema(string schemaId);
	}

	/// <summary>A target that only takes values; everything else it answers with itself or nothing.</summary>
	public abstract class TargetBase : ITarget
	{
		protected abstract void SetConfigValue(IPath path, JsonData valueData);

		void ITarget.SetValue(IPath path, JsonData valueData) { SetConfigValue(path, valueData); }
		JsonData ITarget.GetValue(IPath path) { return null; }
		void ITarget.SetArrayLength(IPath path, int length) { }
		int ITarget.GetArrayLength(IPath path) { return 0; }
		void ITarget.BeginRead(IPath path) { }
		void ITarget.EndRead(IPath path) { }
		ITarget ITarget.GetTarget(IPath path) { return this; }
	}

	private sealed class Path : IPath
	{
		public static readonly Path Empty = new Path(new List<string>(), new List<int?>());
		private readonly List<string> _elements;
		private readonly List<int?> _indices;
		private string _fullPath;

		private Path(List<string> elements, List<int?> indices) { _elements = elements; _indices = indices; }

		public IList<string> _pElements { get { return _elements.AsReadOnly(); } }
		public IList<int?> _pIndices { get { return _indices.AsReadOnly(); } }
		public int Count { get { return _elements.Count; } }

		public string _pFullPath
		{
			get
			{
				if (_fullPath == null)
				{
					StringBuilder sb = new StringBuilder();
					for (int i = 0; i < _elements.Count; i++)
					{
						if (_indices[i].HasValue) sb.Append('[').Append(_elements[i]).Append(']');
						else { if (sb.Length > 0) sb.Append('.'); sb.Append(_elements[i]); }
					}
					_fullPath = sb.ToString();
				}
				return _fullPath;
			}
		}

		public IPath Subpath(int start, int count = -1) { return Sub(start, count); }

		public Path Sub(int start, int count = -1)
		{
			start = Math.Max(0, Math.Min(start, _elements.Count));
			if (count < 0 || start + count > _elements.Count) count = _elements.Count - start;
			return new Path(_elements.GetRange(start, count), _indices.GetRange(start, count));
		}

		public Path Append(string element, int? index)
		{
			List<string> e = new List<string>(_elements) { element };
			List<int?> i = new List<int?>(_indices) { index };
			return new Path(e, i);
		}

		public override string ToString() { return _pFullPath; }
	}

	// ---- reading ----

	public static void ReadConfig(ITarget target, JsonData configData)
	{
		if (target == null || configData == null) return;
		target.BeginRead(Path.Empty);
		ReadNode(target, 0, Path.Empty, configData);
		target.EndRead(Path.Empty);
	}

	private static bool IsCompound(JsonData data) { return data != null && (data.IsObject || data.IsArray); }

	private static void ReadNode(ITarget target, int baseLength, Path path, JsonData data)
	{
		if (!IsCompound(data))
		{
			target.SetValue(path.Sub(baseLength), data);
			return;
		}
		if (data.IsObject)
		{
			foreach (string key in data.Keys) ReadChild(target, baseLength, path.Append(key, null), data[key]);
		}
		else
		{
			target.SetArrayLength(path.Sub(baseLength), data.Count);
			for (int i = 0; i < data.Count; i++) ReadChild(target, baseLength, path.Append(i.ToString(), i), data[i]);
		}
	}

	private static void ReadChild(ITarget target, int baseLength, Path path, JsonData data)
	{
		Path relative = path.Sub(baseLength);
		if (!IsCompound(data))
		{
			target.SetValue(relative, data);
			return;
		}
		ITarget sub = target.GetTarget(relative);
		if (sub == null) return;
		target.BeginRead(relative);
		if (ReferenceEquals(sub, target))
		{
			ReadNode(target, baseLength, path, data);
		}
		else
		{
			sub.BeginRead(Path.Empty);
			ReadNode(sub, path.Count, path, data);
			sub.EndRead(Path.Empty);
		}
		target.EndRead(relative);
	}

	// ---- writing ----

	public static JsonData WriteConfig(ITarget target, ISchemas schemas)
	{
		if (target == null || schemas == null || schemas._pMainSchema == null) return null;
		return WriteNode(target, 0, Path.Empty, schemas._pMainSchema, schemas);
	}

	private static JsonData Resolve(JsonData schema, ISchemas schemas)
	{
		for (int guard = 0; schema != null && schema.IsObject && schema.ContainsKey("$ref") && guard < 32; guard++)
		{
			string id = (string)schema["$ref"];
			const string defs = "#/definitions/";
			if (id.StartsWith(defs))
			{
				JsonData definitions = schemas._pMainSchema.TryGet("definitions");
				schema = definitions.TryGet(id.Substring(defs.Length));
			}
			else
			{
				schema = schemas.GetSubSchema(id);
			}
		}
		return schema;
	}

	private static string SchemaType(JsonData schema)
	{
		JsonData type = schema.TryGet("type");
		if (type != null && type.IsString) return (string)type;
		if (type != null && type.IsArray)
		{
			for (int i = 0; i < type.Count; i++)
				if (type[i].IsString && (string)type[i] != "null") return (string)type[i];
		}
		if (schema.ContainsKey("properties")) return "object";
		if (schema.ContainsKey("items")) return "array";
		return "value";
	}

	private static JsonData WriteNode(ITarget target, int baseLength, Path path, JsonData schema, ISchemas schemas)
	{
		schema = Resolve(schema, schemas);
		if (schema == null || !schema.IsObject) return null;
		Path relative = path.Sub(baseLength);
		switch (SchemaType(schema))
		{
			case "object":
			{
				JsonData result = new JsonData();
				result.SetJsonType(JsonType.Object);
				JsonData properties = schema.TryGet("properties");
				if (properties != null && properties.IsObject)
				{
					foreach (string key in properties.Keys)
					{
						JsonData value = WriteChild(target, baseLength, path.Append(key, null), properties[key], schemas);
						if (value != null) result[key] = value;
					}
				}
				return result;
			}
			case "array":
			{
				JsonData result = new JsonData();
				result.SetJsonType(JsonType.Array);
				JsonData items = schema.TryGet("items");
				int length = target.GetArrayLength(relative);
				for (int i = 0; i < length; i++)
				{
					JsonData value = WriteChild(target, baseLength, path.Append(i.ToString(), i), items, schemas);
					result.Add(value);
				}
				return result;
			}
			default:
				return target.GetValue(relative);
		}
	}

	private static JsonData WriteChild(ITarget target, int baseLength, Path path, JsonData schema, ISchemas schemas)
	{
		JsonData resolved = Resolve(schema, schemas);
		if (resolved == null || !resolved.IsObject) return null;
		string type = SchemaType(resolved);
		if (type != "object" && type != "array") return target.GetValue(path.Sub(baseLength));
		ITarget sub = target.GetTarget(path.Sub(baseLength));
		if (sub == null) return null;
		if (ReferenceEquals(sub, target)) return WriteNode(target, baseLength, path, resolved, schemas);
		return WriteNode(sub, path.Count, path, resolved, schemas);
	}

	// ---- typed readers: onValue gets the value; a wrong or missing value goes to onError (or a warning) ----

	private static void Fail(Action<string> onError, string message)
	{
		if (onError != null) onError(message);
		else Debug.LogWarning("[ConfigData] " + message);
	}

	private static string Describe(JsonData data) { return data == null ? "null" : data.GetJsonType().ToString(); }

	public static void ReadFloat(JsonData valueData, Action<float> onValue, Action<string> onError = null)
	{
		if (valueData != null && valueData.IsDouble) onValue((float)(double)valueData);
		else if (valueData != null && valueData.IsInt) onValue((int)valueData);
		else if (valueData != null && valueData.IsLong) onValue((long)valueData);
		else Fail(onError, "Expected a number, got " + Describe(valueData));
	}

	public static void ReadInt(JsonData valueData, Action<int> onValue, Action<string> onError = null)
	{
		if (valueData != null && valueData.IsInt) onValue((int)valueData);
		else if (valueData != null && valueData.IsLong && (long)valueData >= int.MinValue && (long)valueData <= int.MaxValue) onValue((int)(long)valueData);
		else if (valueData != null && valueData.IsDouble && Math.Floor((double)valueData) == (double)valueData && Math.Abs((double)valueData) <= int.MaxValue) onValue((int)(double)valueData);
		else Fail(onError, "Expected an integer, got " + (valueData != null && valueData.IsDouble ? valueData.ToJson() : Describe(valueData)));
	}

	public static void ReadBool(JsonData valueData, Action<bool> onValue, Action<string> onError = null)
	{
		if (valueData != null && valueData.IsBoolean) onValue((bool)valueData);
		else Fail(onError, "Expected a boolean, got " + Describe(valueData));
	}

	public static void ReadString(JsonData valueData, Action<string> onValue, Action<string> onError = null)
	{
		if (valueData != null && valueData.IsString) onValue((string)valueData);
		else Fail(onError, "Expected a string, got " + Describe(valueData));
	}

	/// <summary>Takes an enum value's name (exact case) or its number.</summary>
	public static void ReadEnum<T>(JsonData valueData, Action<T> onValue, Action<string> onError = null) where T : struct, Enum
	{
		T value;
		if (valueData != null && valueData.IsString && Enum.TryParse<T>((string)valueData, false, out value) && Enum.IsDefined(typeof(T), value))
			onValue(value);
		else if (valueData != null && valueData.IsInt && Enum.IsDefined(typeof(T), Enum.ToObject(typeof(T), (int)valueData)))
			onValue((T)Enum.ToObject(typeof(T), (int)valueData));
		else
			Fail(onError, "Expected a " + typeof(T).Name + " name, got " + (valueData != null && valueData.IsString ? "'" + (string)valueData + "'" : Describe(valueData)));
	}
}
