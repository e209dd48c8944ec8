// Stand-in for the studio framework's web classes: FormDataEntry, DownloadRequest and DatabaseRequest.
// Nothing goes on the network: a request is handed in process to the game-server stand-in (stubs/GameServer).
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>One key/value pair of a request's form or of a response row.</summary>
public class FormDataEntry
{
	public string key;
	public string value;

	/// <summary>The stand-in sends every value plainly, encrypt or not.</summary>
	public FormDataEntry(string key, string value, bool encrypt)
	{
		this.key = key;
		this.value = value;
	}
}

/// <summary>A download: a url and its form data, answered by the in-process game server.</summary>
public class DownloadRequest
{
	public string requestUrl;
	public List<FormDataEntry> formData = new List<FormDataEntry>();
	public bool doLocalDownload;
	public string fileName;

	/// <summary>The movie a content download delivered (null when none).</summary>
	public MovieTexture _pMovieTexture { get; internal set; }

	/// <summary>The response body, set once the request has been answered.</summary>
	internal string _responseText;

	/// <summary>The value of the first form entry with this key, or defaultValue.</summary>
	public string FindFormData(string key, string defaultValue)
	{
		for (int i = 0; i < formData.Count; i++)
		{
			if (formData[i] != null && formData[i].key == key)
			{
				return formData[i].value;
			}
		}
		return defaultValue;
	}

	internal string Send()
	{
		_responseText = GameServer._pInstance.Handle(this);
		return _responseText;
	}
}

/// <summary>A database request: sends the download and parses the answer into rows of entries.
/// The answer comes back before the constructor returns; a response holding an "error" entry goes to onFail.</summary>
public class DatabaseRequest
{
	public delegate void DResultCallback(List<FormDataEntry[]> response);

	public DatabaseRequest(DownloadRequest request, DResultCallback onSuccess, DResultCallback onFail, bool useEncryption)
	{
		List<FormDataEntry[]> rows = Parse(request.Send());
		bool failed = (rows == null);
		if (!failed)
		{
			foreach (FormDataEntry[] row in rows)
			{
				foreach (FormDataEntry entry in row)
				{
					failed |= (entry.key == "error");
				}
			}
		}
		DResultCallback callback = failed ? onFail : onSuccess;
		if (callback != null)
		{
			callback(rows);
		}
	}

	/// <summary>The server answers a JSON array of objects, each object one row.</summary>
	private static List<FormDataEntry[]> Parse(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return null;
		}
		JsonData data;
		try
		{
			data = JsonMapper.ToObject(text);
		}
		catch (JsonException)
		{
			return null;
		}
		if (!data.IsArray)
		{
			return null;
		}
		List<FormDataEntry[]> rows = new List<FormDataEntry[]>();
		for (int i = 0; i < data.Count; i++)
		{
			JsonData row = data[i];
			List<FormDataEntry> entries = new List<FormDataEntry>();
			if (row != null && row.IsObject)
			{
				foreach (string key in row.Keys)
				{
					JsonData v = row[key];
					entries.Add(new FormDataEntry(key, v == null ? null : (v.IsString ? (string)v : v.ToJson()), false));
				}
			}
			rows.Add(entries.ToArray());
		}
		return rows;
	}
}
