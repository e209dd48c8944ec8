// Stand-in for the studio framework: ConfigFiles (a component holding a default config and its schemas as text assets) and ExposedResources (resource ids to names).
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The scene sets the text assets: _defaultConfig (JSON values), _schema (the main schema that
/// ConfigData.WriteConfig walks) and _subSchemas (found by asset name through GetSubSchema).
/// Initialise parses them.
/// </summary>
public class ConfigFiles : MonoBehaviour, ConfigData.ISchemas
{
	public TextAsset _defaultConfig;
	public TextAsset _schema;
	public TextAsset[] _subSchemas;

	private JsonData _defaultConfigData;
	private JsonData _schemaData;
	private Dictionary<string, JsonData> _subSchemaData;

	public JsonData _pDefaultConfigData { get { return _defaultConfigData; } }

	public void Initialise()
	{
		_defaultConfigData = _defaultConfig != null ? _defaultConfig.text.LoadJson() : null;
		_schemaData = _schema != null ? _schema.text.LoadJson() : null;
		_subSchemaData = new Dictionary<string, JsonData>();
		if (_subSchemas != null)
			foreach (TextAsset asset in _subSchemas)
				if (asset != null) _subSchemaData[asset.name] = asset.text.LoadJson();
	}

	JsonData ConfigData.ISchemas._pMainSchema { get { return _schemaData; } }

	JsonData ConfigData.ISchemas.GetSubSchema(string schemaId)
	{
		JsonData schema;
		return _subSchemaData != null && schemaId != null && _subSchemaData.TryGetValue(schemaId, out schema) ? schema : null;
	}
}

/// <summary>The scene lists id/name pairs; FindResourceName answers an id with its name, or null.</summary>
public class ExposedResources : MonoBehaviour
{
	[System.Serializable]
	public class Entry
	{
		public string _id;
		public string _name;
	}

	public Entry[] _resources;

	private static ExposedResources _instance;
	public static ExposedResources _pInstance { get { return _instance; } }

	private void Awake() { _instance = this; }

	private void OnDestroy() { if (_instance == this) _instance = null; }

	public string FindResourceName(string id)
	{
		if (_resources != null)
			foreach (Entry entry in _resources)
				if (entry != null && entry._id == id) return entry._name;
		return null;
	}
}
