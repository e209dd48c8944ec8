/*
 * Controls a HUD info panel with a title, icon, percentage text and fill bar, plus optional tweens
 * for showing, hiding and bumping. Callers set a max and a current value. Each change recomputes
 * the ratio and writes it both as whole-percent text and as the fill amount. Showing and hiding go
 * through _pIsEnabled, which treats a panel whose off tween is still running as already disabled.
 */
using System;
using UnityEngine;

public class Screen_HUDInfoPanel : MonoBehaviour
{
    public UILabel _titleLabel;
    public UISprite _iconSprite;
    public UILabel _textLabel;
    public UISprite _fillBar;

    /// <summary>
    /// Tween group indices passed to Screen_HUD.TriggerTween on _tweenRoot; a negative value skips
    /// that tween.
    /// </summary>
    public int _tweenGroupOn = -1;
    public int _tweenGroupOff = -1;
    public int _tweenGroupBump = -1;

    public UIWidget _tweenRoot;

    private float _fillBarWidth = -1f;
    private float _maxValue = 100f;

    private float _currentValue = 0f;

    // Set while the off tween runs: the panel is still active but counts as disabled.
    private bool _isTweeningOff = false;

    public bool _pIsEnabled
    {
        get { return gameObject.activeSelf && !_isTweeningOff; }
        set
        {
            // Ignores repeated requests so the tweens aren't retriggered.
            if (_pIsEnabled == value)
            {
                return;
            }

            if (value)
            {
                // Enable it, with transition-in.
                EnableInfoPanel();
            }
            else
            {
                // Disable it, with transition-out.
                DisableInfoPanel();
            }
        }
    }

    public bool _pIsValueMaxed
    {
        get
        {
            return _currentValue >= _maxValue;
        }
    }

    private float _pNormValue
    {
        // A max of zero or less counts as full; otherwise, for example, 37.5 of 50 gives 0.75.
        get { return (_maxValue > 0f) ? (_currentValue / _maxValue) : 1f; }
    }



    private void EnableInfoPanel()
    {
        // Clearing the flag makes a pending OnTweenOffFinished leave the panel active.
        _isTweeningOff = false;
        gameObject.SetActive(true);

        if (_tweenGroupOn >= 0)
        {
            Screen_HUD.TriggerTween(_tweenRoot, _tweenGroupOn, null);
        }
    }

    private void DisableInfoPanel()
    {
        if (_tweenGroupOff >= 0)
        {
            _isTweeningOff = true;
            Screen_HUD.TriggerTween(_tweenRoot, _tweenGroupOff, OnTweenOffFinished);
        }
        else
        {
            // Without an off tween, the panel hides at once.
            gameObject.SetActive(false);
        }
    }

    private void OnTweenOffFinished()
    {
        // A panel enabled again while tweening off stays shown.
        if (_isTweeningOff)
        {
            _isTweeningOff = false;
            gameObject.SetActive(false);
        }
    }


    public void Bump()
    {
        if (_tweenGroupBump >= 0)
        {
            Screen_HUD.TriggerTween(_tweenRoot, _tweenGroupBump, null);
        }
    }


	/// <summary>
	/// Set title.
	/// </summary>
	public void SetTitle(string title)
	{
		if (_titleLabel == null)
		{
			return;
		}
		
		_titleLabel.text = title;
	}

    public void SetIcon(string newIconId)
    {
        if (_iconSprite == null)
        {
            return;
        }

        _iconSprite.spriteName = newIconId;
    }
    
    
    public void setMaxValue(float maxValue)
    {
       _maxValue = maxValue;
        refreshPercent();
    }


    public void setCurrentValue(float currentValue)
    {
        _currentValue = currentValue;
        refreshPercent();
    }


	public void refreshPercent()
	{
        setPercent(_pNormValue * 100f);
	}


    public void setPercent(float newPercent)
    {
        // Clamped to 0–100 and floored before formatting, so 7.9 shows "07%" and 150 shows "100%".
        setText(Mathf.FloorToInt(Mathf.Clamp(newPercent, 0f, 100f)).ToString("D2") + "%");
        updateFillBar();
    }


    public void setText(string newText)
    {
        if (_textLabel == null)
        {
            return;
        }

        _textLabel.text = newText;
    }

    public void SetVisible(bool wantVisible)
    {
        System.Action<UIWidget, bool> SetWidgetVisible =
            (w,v) =>
            {
                if (w != null)
                {
                    w.gameObject.SetActive(v);
                }
            };

        // The title label isn't toggled here.
        SetWidgetVisible(_iconSprite, wantVisible);
        SetWidgetVisible(_fillBar, wantVisible);
        SetWidgetVisible(_textLabel, wantVisible);
    }


    private void updateFillBar()
    {
        if (_fillBar == null)
        {
            return;
        }

        if (_fillBarWidth == -1f)
        {
            _fillBarWidth = 1;
        }

        // The bar uses the unclamped ratio, unlike the text.
        _fillBar.fillAmount = _pNormValue;
    }
}
