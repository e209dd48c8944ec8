// Stand-in for the studio framework: the dialogue system (DialogueManager, DialogueChain, DialogueEntry, stories read from Resources "Dialogue").
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public enum DialogueState
{
	OUT,
	MOVING_IN,
	IN,
	MOVING_OUT,
}

public enum TransitionDirection
{
	NONE,
	LEFT,
	RIGHT,
	BOTTOM,
}

/// <summary>A speaker's portrait: the name shown beside it and its sprite.</summary>
public class DialogueImage
{
	public string _name;
	public string _spriteName;
}

/// <summary>One page of a story: its text key, the speaker on the left or right, and how it slides in and out.</summary>
public class DialogueEntry
{
	public string _localisationId;
	public DialogueImage _leftDialogueImage;
	public DialogueImage _rightDialogueImage;
	public TransitionDirection _inTransition = TransitionDirection.NONE;
	public TransitionDirection _outTransition = TransitionDirection.NONE;
	public float _inTransitionTime;
	public float _outTransitionTime;
}

public class DialogueChain
{
	public DialogueEntry[] _chain;
}

/// <summary>
/// The stories, read on first use from the text asset "Dialogue" (src/Resources/Dialogue.json):
///   { "characters": { "Id": { "name": "Shown name", "sprite": "SpriteName" } },
///     "stories": { "StoryName": [ { "text": "Localisation.Key", "left": "Id" | "right": "Id",
///       "in": "LEFT|RIGHT|BOTTOM|NONE", "out": ..., "inTime": 0.3, "outTime": 0.3 } ] } }
/// </summary>
public class DialogueManager
{
	private static DialogueManager _instance;
	public static DialogueManager Instance { get { return _instance ?? (_instance = new DialogueManager()); } }

	private readonly Dictionary<string, DialogueChain> _stories;

	private DialogueManager() { _stories = Dialogue.StoryFile.Load("Dialogue"); }

	/// <summary>The story's chain, or null for an unknown story.</summary>
	public DialogueChain GetDialogueChain(string story)
	{
		DialogueChain chain;
		return story != null && _stories.TryGetValue(story, out chain) ? chain : null;
	}

	/// <summary>Shows the portrait's sprite on the given sprite widget (the atlas lists are the scene's; the sprite name picks the picture).</summary>
	public void SetDialogueImage<TAtlasList>(ref UISprite sprite, DialogueImage image, TAtlasList[] atlasLists)
	{
		if (sprite == null || image == null) return;
		sprite.spriteName = image._spriteName;
	}

	public string GetDialogueName(DialogueImage image) { return image != null ? image._name : null; }
}

namespace Dialogue
{
	/// <summary>Parses the story data file into chains.</summary>
	internal static class StoryFile
	{
		internal static Dictionary<string, DialogueChain> Load(string resourceName)
		{
			Dictionary<string, DialogueChain> stories = new Dictionary<string, DialogueChain>();
			TextAsset asset = Resources.Load(resourceName) as TextAsset;
			JsonData root = asset != null ? asset.text.LoadJson() : null;
			if (root == null) { Debug.LogError("[DialogueManager] No dialogue data '" + resourceName + "'"); return stories; }

			Dictionary<string, DialogueImage> characters = new Dictionary<string, DialogueImage>();
			JsonData characterData = root.TryGet("characters");
			if (characterData != null && characterData.IsObject)
				foreach (string id in characterData.Keys)
					characters[id] = new DialogueImage { _name = Text(characterData[id], "name") ?? id, _spriteName = Text(characterData[id], "sprite") };

			JsonData storyData = root.TryGet("stories");
			if (storyData == null || !storyData.IsObject) return stories;
			foreach (string story in storyData.Keys)
			{
				JsonData pages = storyData[story];
				List<DialogueEntry> chain = new List<DialogueEntry>();
				for (int i = 0; pages != null && pages.IsArray && i < pages.Count; i++)
				{
					JsonData page = pages[i];
					DialogueEntry entry = new DialogueEntry();
					entry._localisationId = Text(page, "text");
					entry._leftDialogueImage = Character(characters, Text(page, "left"), story);
					entry._rightDialogueImage = Character(characters, Text(page, "right"), story);
					entry._inTransition = Direction(Text(page, "in"));
					entry._outTransition = Direction(Text(page, "out"));
					entry._inTransitionTime = Number(page, "inTime");
					entry._outTransitionTime = Number(page, "outTime");
					chain.Add(entry);
				}
				stories[story] = new DialogueChain { _chain = chain.ToArray() };
			}
			return stories;
		}

		private static string Text(JsonData data, string key)
		{
			JsonData value = data.TryGet(key, JsonType.String);
			return value != null ? (string)value : null;
		}

		private static float Number(JsonData data, string key)
		{
			float result = 0f;
			JsonData value = data.TryGet(key);
			if (value != null) ConfigData.ReadFloat(value, v => result = v);
			return result;
		}

		private static DialogueImage Character(Dictionary<string, DialogueImage> characters, string id, string story)
		{
			if (id == null) return null;
			DialogueImage image;
			if (characters.TryGetValue(id, out image)) return image;
			Debug.LogWarning("[DialogueManager] Story '" + story + "' names unknown character '" + id + "'");
			return new DialogueImage { _name = id };
		}

		private static TransitionDirection Direction(string name)
		{
			TransitionDirection direction;
			return name != null && Enum.TryParse(name, false, out direction) ? direction : TransitionDirection.NONE;
		}
	}
}
