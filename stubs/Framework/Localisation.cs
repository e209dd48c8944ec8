// Stand-in for the studio framework: LocalisationFacade (strings by key from Resources "Localisation") and MirevexNGUILocalize (a label that shows a key's string).
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Reads the text asset "Localisation" (src/Resources/Localisation.json): a JSON object of key to
/// English text. GetString gives null for a missing key (logged once), so callers can fall back.
/// Reached as LocalisationFacade.Instance or Facades&lt;LocalisationFacade&gt;.Instance.
/// </summary>
public class LocalisationFacade : MonoBehaviour
{
	public const string LOCALISATION_RESOURCE = "Localisation";

	private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();
	private readonly HashSet<string> _reportedMissing = new HashSet<string>();

	public static LocalisationFacade Instance { get { return Facades<LocalisationFacade>.Instance; } }

	private void Awake()
	{
		Facades<LocalisationFacade>.Register(this);
		TextAsset asset = Resources.Load(LOCALISATION_RESOURCE) as TextAsset;
		JsonData data = asset != null ? asset.text.LoadJson() : null;
		if (data == null || !data.IsObject) { Debug.LogError("[LocalisationFacade] No localisation data '" + LOCALISATION_RESOURCE + "'"); return; }
		foreach (string key in data.Keys)
			if (data[key] != null && data[key].IsString) _strings[key] = (string)data[key];
	}

	private void OnDestroy()
	{
		if (Facades<LocalisationFacade>.Instance == this) Facades<LocalisationFacade>.Register(null);
	}

	public string GetString(string key)
	{
		string text;
		if (key != null && _strings.TryGetValue(key, out text)) return text;
		if (_reportedMissing.Add(key ?? "")) Debug.LogWarning("[LocalisationFacade] No string for key '" + key + "'");
		return null;
	}
}

/// <summary>Sits on a UILabel: AssignTextFromKey shows the string for key (the key itself when missing).</summary>
public class MirevexNGUILocalize : MonoBehaviour
{
	public string key;

	/// <summary>It sits on the label that it localises.</summary>
	private void Awake()
	{
		if (GetComponent<UILabel>() == null) gameObject.AddComponent<UILabel>();
	}

	public void AssignTextFromKey()
	{
		UILabel label = GetComponent<UILabel>();
		if (label == null) return;
		LocalisationFacade localisation = LocalisationFacade.Instance;
		string text = localisation != null ? localisation.GetString(key) : null;
		label.text = text ?? key;
	}
}
