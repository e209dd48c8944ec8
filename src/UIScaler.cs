/*
 * Scales this transform in proportion to a watched widget's width, times _adjust, relative to the
 * scale and width captured in Awake.
 */
using UnityEngine;

public class UIScaler : MonoBehaviour 
{
    public UIWidget _scalingWidget;
    public float _adjust = 0.75f;

    private Vector3 _initialScale;

    private float _initialWidth;
    private float _currentWidth;

    void Awake()
    {
        _currentWidth = _initialWidth = _scalingWidget.width;
        _initialScale = transform.localScale;
    }

    void Update()
    {
        if (_currentWidth != _scalingWidget.width)
        {
            _currentWidth = _scalingWidget.width;

            // For example, a width that grows from 200 to 300 gives 1.5. Multiplied by 0.75, the
            // result is 1.125 times the initial scale.
            float scale = (_currentWidth / _initialWidth);

            transform.localScale = _initialScale * scale * _adjust;
        }
    }
}
