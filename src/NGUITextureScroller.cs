/*
 * Scrolls the UITexture on the same object along x at _scrollingSpeed UV units per second,
 * fetching the component lazily.
 */
using UnityEngine;

/**
 * class to scroll a UITexture backwards and forwards along its x axis.
 */
public class NGUITextureScroller : MonoBehaviour {

    private UITexture _texture;
    public float _scrollingSpeed = 1f;

    private void Update()
    {
        UpdateScrolling();
    }

    private void UpdateScrolling()
    {
        if (_texture == null)
        {
            _texture = gameObject.GetComponent<UITexture>();

            if (_texture == null)
            {
                return;
            }
        }

        Rect rect = _texture.uvRect;
        rect.x += RealTime.deltaTime * _scrollingSpeed;
        // Subtracting one once x passes 1 keeps the offset from growing without bound.
        if (rect.x > 1)
        {
            rect.x--;
        }
        _texture.uvRect = rect;
    }
}
