// Stand-in for the studio's analytics facade (TrackingFacade): prints each metric as a "[track] ..." line and follows the flow's locations.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using LitJson;
using UnityEngine;

public class TrackingFacade : MonoBehaviour, ILocationHandler
{
	private readonly Dictionary<string, float> _timers = new Dictionary<string, float>();

	/// <summary>The flow location shown now, and the one before it (null until the flow moves).</summary>
	public string _pCurrentLocation { get; private set; }
	public string _pPreviousLocation { get; private set; }

	protected virtual void Awake()
	{
		Facades<TrackingFacade>.Register(this);
		FlowFacade.AddLocationHandler(this);
	}

	protected virtual void OnDestroy()
	{
		if (Facades<FlowFacade>.Instance != null)
		{
			Facades<FlowFacade>.Instance.RemoveLocationChangeTarget(this);
		}
	}

	/// <summary>Logs the event "category: name"; a timed event runs until StopTimerMetric with that event name.</summary>
	public void LogMetric(string name, string category, bool timed)
	{
		string evt = category + ": " + name;
		if (timed)
		{
			_timers[evt] = Time.time;
		}
		Console.WriteLine("[track] " + evt + (timed ? " (timed)" : ""));
	}

	public void LogParameterMetric(string evt, Dictionary<string, string> parameters)
	{
		StringBuilder line = new StringBuilder("[track] ").Append(evt);
		if (parameters != null && parameters.Count > 0)
		{
			string separator = " {";
			foreach (KeyValuePair<string, string> kv in parameters)
			{
				line.Append(separator).Append(kv.Key).Append(": ").Append(kv.Value);
				separator = ", ";
			}
			line.Append("}");
		}
		Console.WriteLine(line.ToString());
	}

	public void StopTimerMetric(string evt)
	{
		float start;
		if (_timers.TryGetValue(evt, out start))
		{
			_timers.Remove(evt);
			Console.WriteLine("[track] " + evt + " ended after " + (Time.time - start).ToString("0.00", CultureInfo.InvariantCulture) + " s");
		}
		else
		{
			Console.WriteLine("[track] " + evt + " ended (not started)");
		}
	}

	void ILocationHandler.ChangeLocation(string previous, ref string current, string linkName, JsonData linkData, JsonData currentLocationData)
	{
		_pPreviousLocation = previous;
		_pCurrentLocation = current;
	}

	/// <summary>Runs after the game's handlers (they use -5..4), so it sees where the flow really went.</summary>
	int ILocationHandler.locationChangePriority { get { return -100; } }
}
