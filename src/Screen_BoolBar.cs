/*
 * Displays one debug toggle: the label shows _barType's formatted name and the visibility of
 * _boolTexture is the displayed value. Reset runs on Awake and loads the desired state from
 * Screen_DevDebugOptions. A press asks Screen_DevDebugOptions to flip the value.
 */
using UnityEngine;

public class Screen_BoolBar : MonoBehaviour
{
    public DebugGameButton.Id _barType;
    public UILabel _boolLabel;
    public UITexture _boolTexture;

    public bool _currentValue
    {
        get
        {
            // Reads false when the texture is missing or inactive in the hierarchy, including when
            // only a parent is inactive.
            return (_boolTexture != null) && _boolTexture.gameObject.activeInHierarchy;
        }
        set
        {
            if (_boolTexture == null)
            {
                return;
            }
            _boolTexture.gameObject.SetActive(value);
        }
    }

    void Awake()
    {
        Reset();
    }

    private void setText()
    {
        if (_boolLabel == null)
        {
            return;
        }

        _boolLabel.text = ScreenBase.formatCamelCaseForDebug(_barType.ToString());
    }

    public void Reset()
    {
        setText();
        _currentValue = Screen_DevDebugOptions.GetDesiredToggleState(_barType);
    }

    public void OnPress()
    {
        if (Screen_DevDebugOptions.Instance == null)
        {
            return;
        }
        Screen_DevDebugOptions.Instance.flipBool(_barType);
    }
}
