/*
 * Keeps a table of garden surface materials (friction, drag and bump settings) and per-material
 * debug colours, and serves lookups by material id through dictionaries. Awake prepares the
 * ConfigFiles component on the same object. OnEnable claims the singleton, builds the
 * dictionaries, then reads the default JSON config once per enable and rebuilds them. Reading goes
 * through the ConfigData.ITarget callbacks, which map paths such as materials/2/friction onto
 * array elements. The component also runs in edit mode, so these steps happen in the editor as
 * well.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class GardenMaterial
{
    public GardenMaterialId _id;
    public float _friction;
    public float _drag;
    public GardenInfo.BumpSpec _bumpSpec;

    public GardenMaterialId Id { get { return _id; } set { _id = value; } }
    public float Friction { get { return _friction; } set { _friction = value; } }
    public float Drag { get { return _drag; } set { _drag = value; } }
    /// <summary>
    /// Get-only, so config code changes the bump settings in place through this reference.
    /// </summary>
    public GardenInfo.BumpSpec BumpSpec { get { return _bumpSpec; } }
}

[ExecuteInEditMode]
public class GardenMaterialManager : MonoBehaviour, ConfigData.ITarget
{
	// public members
    // references
    public GardenMaterial[] _materials;

    public MaterialColourPair[] _materialColours;

    // private members
    // references
    private static GardenMaterialManager _instance;

    // cached data
    private Dictionary<GardenMaterialId, GardenMaterial> _materialDict;
    private Dictionary<GardenMaterialId, Color> _materialColourDict;

	// config
	private ConfigFiles _configFiles;
    /// <summary>
    /// Set on enable after the config has been read and cleared on disable, so each enable cycle
    /// reads the config exactly once.
    /// </summary>
    private bool _configuring;

    //-----------------------------------------------------------------------------------------
    //  static methods - facade

    public static GardenMaterialManager Instance { get { return _instance; } }
    public static bool Exists { get { return _instance != null; } }

    //-----------------------------------------------------------------------------------------
    //  properties
    private int _numMaterials { get { return _materials != null ? _materials.Length : 0; } }

    //-----------------------------------------------------------------------------------------
    //  monobehaviour methods

    void Awake()
    {
        // GetComponent finds ConfigFiles only on this same GameObject.
        _configFiles = GetComponent<ConfigFiles>();
        _configFiles.Initialise();
    }

	void OnEnable()
	{
		// maintain singleton - should be no performance hit relative to static methods as these accesses are rare
		if (_instance == null) _instance = this;
		else Debug.LogWarning("[GardenMaterialManager] Singleton instance already exists");

        // The dictionaries are built before the config read, so lookups work even when no default
        // config exists.
        BuildDictionaries();

        // do this in enable, in case the config in this object changes at runtime
        if (!_configuring)
        {
            ReadConfig();
            _configuring = true;
        }
	}

	void OnDisable()
	{
		if (_configuring)
		{
			// Note: we don't write config because it creates a problem with config schema:
			// (1) every time we exit play mode, config file will be filled with default config - even if we are opening a different scene
			// (2) if we are viewing the scene (not playing) then config file will be filled with default config
			_configuring = false;
		}

        // Clears the singleton only when this object holds it, so disabling a duplicate does not
        // drop the live instance.
        if (_instance == this) _instance = null;
	}

	//-----------------------------------------------------------------------------------------
	//  config write methods
	public void Rebuild()
	{
		BuildDictionaries();
	}

	//-----------------------------------------------------------------------------------------
	//  private methods

	//-----------------------------------------------------------------------------------------
    //  non-optimal lookup functions - if we want to get more data from config we should restructure it
    private void BuildDictionaries()
    {
        // Materials with the Default id are left out, so GetMaterial(Default) returns null. A
        // repeated id keeps the last entry in the array.
        _materialDict = new Dictionary<GardenMaterialId, GardenMaterial>(_numMaterials);
        if (_materials != null)
        {
            foreach (GardenMaterial material in _materials)
            {
                if (material._id != GardenMaterialId.Default)
                {
                    _materialDict[material._id] = material;
                }
            }
        }

        // Colour pairs are all added, Default included. Duplicates also resolve to the last one,
        // and the capacity reuses the material count.
        _materialColourDict = new Dictionary<GardenMaterialId, Color>(_numMaterials);
        if (_materialColours != null)
        {
            foreach (MaterialColourPair pair in _materialColours)
            {
                _materialColourDict[pair._materialId] = pair._colour;
            }
        }
    }

    //-----------------------------------------------------------------------------------------
    //  public methods
    public GardenMaterial GetMaterial(GardenMaterialId materialId)
    {
        // non-optimal - made this empty check so that we can (edit mode) add cached methods as editor component calls this method, before Awake is called
        return _materialDict != null && _materialDict.ContainsKey(materialId) ? _materialDict[materialId] : null;
    }

    public Color GetMaterialColour(GardenMaterialId materialId)
    {
        // An id with no colour entry, or a call made before the dictionaries exist, gets grey.
        return _materialColourDict != null && _materialColourDict.ContainsKey(materialId) ? _materialColourDict[materialId] : Color.grey;
    }

    //-----------------------------------------------------------------------------------------
    //  config implementation
    private void ReadConfig()
    {
        if (_configFiles == null) return;
        // Does nothing without a default config, and the dictionaries then stay as built from the
        // inspector arrays.
        if (_configFiles._pDefaultConfigData == null) return;

        ConfigData.ReadConfig(this, _configFiles._pDefaultConfigData);
        // A rebuild is needed because the config read may have replaced the materials array or
        // changed material ids.
        BuildDictionaries();
    }

    private JsonData WriteConfig()
    {
        Debug.Log("[GardenMaterialManager] Writing materials config");
        if (_configFiles == null)
        {
            Debug.LogWarning("[GardenMaterialManager] No config schema, so can't write config");
            // Returns null, after a warning, when there is no ConfigFiles component.
            return null;
        }

        return ConfigData.WriteConfig(this, _configFiles);
    }
    void ConfigData.ITarget.SetValue(ConfigData.IPath path, JsonData valueData)
    {
        // Only paths of at least three elements under materials are handled, read as
        // materials/index/field. For example, materials/2/friction sets the friction of element 2.
        // Other paths are ignored silently.
        if (path._pElements.Count < 3 || path._pElements[0] != "materials")
        {
            return;
        }

        int materialIndex;
        if (!int.TryParse(path._pElements[1], out materialIndex))        // error parsing int
        {
            Debug.LogWarning("[GardenMaterialManager] Unexpected path: " + path._pFullPath, gameObject);
            return;
        }

        // The index must fall inside the current array. SetArrayLength normally sizes the array
        // first during a config read.
        if (_materials == null || materialIndex < 0 || materialIndex >= _materials.Length)
        {
            Debug.LogWarning("[GardenMaterialManager] Material index '" + materialIndex + "' out of range", gameObject);
            return;
        }

        switch (path._pElements[2])
        {
            case "name":
                // The captured index picks the material that receives the parsed value when the
                // reader calls back.
                ConfigData.ReadEnum<GardenMaterialId>(valueData, (value) => { _materials[materialIndex].Id = value; });
                break;
            case "friction":
                ConfigData.ReadFloat(valueData, (value) => { _materials[materialIndex].Friction = value; });
                break;
            case "drag":
                ConfigData.ReadFloat(valueData, (value) => { _materials[materialIndex].Drag = value; });
                break;
            case "bumps":
                // Bump settings take a deeper path, so the path from element 3 onward is handed to
                // the material's BumpSpec.
                _materials[materialIndex].BumpSpec.SetConfigValue(path.Subpath(3, -1), valueData);
                break;
        }
    }

    /// <summary>
    /// Mirrors SetValue with the same path checks. It returns null for bad paths and unknown
    /// fields, and writes the name as the enum's string form.
    /// </summary>
    JsonData ConfigData.ITarget.GetValue(ConfigData.IPath path)
    {
        if (path._pElements.Count < 3 || path._pElements[0] != "materials")
        {
            return null;
        }

        int materialIndex;
        if (!int.TryParse(path._pElements[1], out materialIndex))        // error parsing int
        {
            Debug.LogWarning("[GardenMaterialManager] Unexpected path: " + path._pFullPath, gameObject);
            return null;
        }

        if (_materials == null || materialIndex < 0 || materialIndex >= _materials.Length)
        {
            Debug.LogWarning("[GardenMaterialManager] Material index '" + materialIndex + "' out of range", gameObject);
            return null;
        }

        JsonData valueData = null;

        switch (path._pElements[2])
        {
            case "name":
                valueData = new JsonData(_materials[materialIndex].Id.ToString());
                break;
            case "friction":
                valueData = new JsonData(_materials[materialIndex].Friction);
                break;
            case "drag":
                valueData = new JsonData(_materials[materialIndex].Drag);
                break;
            case "bumps":
                valueData = _materials[materialIndex].BumpSpec.GetConfigValue(path.Subpath(3, -1));
                break;
        }
        return valueData;
    }

    void ConfigData.ITarget.SetArrayLength(ConfigData.IPath path, int length)
    {
        switch (path._pFullPath)
        {
            case "materials":
                // Replaces the whole array, discarding earlier inspector values. Each element gets
                // a fresh BumpSpec, since the BumpSpec property has no setter.
                _materials = new GardenMaterial[length];
                for (int i = 0; i < length; i++)
                {
                    _materials[i] = new GardenMaterial();
                    _materials[i]._bumpSpec = new GardenInfo.BumpSpec();
                }
                break;
        }
    }

    int ConfigData.ITarget.GetArrayLength(ConfigData.IPath path)
    {
        int length = 0;
        switch (path._pFullPath)
        {
            case "materials":
                // Reports 0 for a null array and for any path other than materials.
                length = _materials != null ? _materials.Length : 0;
                break;
        }

        return length;
    }

    void ConfigData.ITarget.BeginRead(ConfigData.IPath path)
    {

    }

    void ConfigData.ITarget.EndRead(ConfigData.IPath path)
    {

    }

    ConfigData.ITarget ConfigData.ITarget.GetTarget(ConfigData.IPath path)
    {
        // Every path is handled by this same object, so nested paths also come back to its
        // SetValue and GetValue.
        return this;
    }
    //-----------------------------------------------------------------------------------------
    //  nested data types
    [System.Serializable]
    public class MaterialColourPair
    {
        public GardenMaterialId _materialId;
        public Color _colour;
    }
}
