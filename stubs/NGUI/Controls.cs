// Stand-in for the NGUI UI toolkit: UIButton, UIPopupList with EventDelegate, UIInput, UIDragObject (the input controls; the host calls their handlers).
using System.Collections.Generic;
using UnityEngine;

/// <summary>Button; its normal sprite and default colour go to the sprite and widget on its own object, as NGUI's tween target.</summary>
public class UIButton : MonoBehaviour
{
	bool _inputOn = true;

	/// <summary>The handlers that a press calls, as the scene wires them.</summary>
	public EventDelegate[] onClick = new EventDelegate[0];

	/// <summary>False when disabled or when its input (NGUI: the collider) is off.</summary>
	public bool isEnabled { get { return enabled && _inputOn; } set { _inputOn = value; } }

	public string normalSprite
	{
		set { UISprite s = GetComponent<UISprite>(); if (s != null && !string.IsNullOrEmpty(value)) s.spriteName = value; }
	}

	public Color defaultColor
	{
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null && _inputOn) w.color = value; }
	}
}

/// <summary>Drop-down list of strings: a new value (picked, or set by code) calls each onChange handler.</summary>
public class UIPopupList : MonoBehaviour
{
	string _value;
	public List<string> items = new List<string>();
	public EventDelegate[] onChange = new EventDelegate[0];

	public string value
	{
		get { return _value; }
		set
		{
			if (_value == value) return;
			_value = value;
			foreach (EventDelegate handler in onChange) handler.Execute();
		}
	}
}

/// <summary>A handler that the scene wires to a control: the public method without arguments named methodName on target.</summary>
[System.Serializable]
public class EventDelegate
{
	public MonoBehaviour target;
	public string methodName;

	public void Execute() { target.GetType().GetMethod(methodName).Invoke(target, null); }
}

/// <summary>Text input field.</summary>
public class UIInput : MonoBehaviour
{
	string _value = "";
	public string value { get { return _value; } set { _value = value ?? ""; } }
}

/// <summary>Object dragged by touch; nothing drags in the stand-in.</summary>
public class UIDragObject : MonoBehaviour
{
	/// <summary>Stops the drag's momentum; with no dragging there is no momentum to stop.</summary>
	public void CancelMovement() { }
}
