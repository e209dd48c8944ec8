/*
 * Drifts a UITexture's UV offset along a heading that blends toward a new random direction every
 * _headingChangeTime seconds. Each Update first advances the timer and the blended heading. It
 * then shifts the UVs by that heading times RealTime.deltaTime times _scrollingSpeed.
 */
using UnityEngine;

public class LoadingGrassMover : MonoBehaviour
{
    public float _headingChangeTime = 2f;
    public float _scrollingSpeed = 1f;

    private float _headingTimer = 0f;

    private Vector2 _targetHeading = Vector2.zero;
    private Vector2 _oldHeading = Vector2.zero;
    private Vector2 _currentHeading = Vector2.zero;

    private UITexture _grassTexture;

    private void Start()
    {
        ChangeHeading();
    }

    private void ChangeHeading()
    {
        // The old heading is the previous target, so each blend starts where the last one ended.
        _oldHeading = _targetHeading;

        _targetHeading.x = Random.Range(-1f, 1f);
        _targetHeading.y = Random.Range(-1f, 1f);
    }

    private void Update()
    {
        UpdateHeading();
        UpdateScrolling();
    }

    private void UpdateScrolling()
    {
        if (_grassTexture == null)
        {
            _grassTexture = gameObject.GetComponent<UITexture>();

            if (_grassTexture == null)
            {
                return;
            }
        }

        Rect rect = _grassTexture.uvRect;
        rect.x += _currentHeading.x * RealTime.deltaTime * _scrollingSpeed;
        rect.y += _currentHeading.y * RealTime.deltaTime * _scrollingSpeed;
        _grassTexture.uvRect = rect;
    }

    private void UpdateHeading()
    {
        if (_headingTimer > 0)
        {
            _headingTimer -= RealTime.deltaTime;
        }
        else
        {
            ChangeHeading();
            _headingTimer = _headingChangeTime;
        }

        // t runs from 0 at a heading change to 1 as the timer expires; e.g. a change time of 2
        // with 0.5 left gives t = 0.75.
        float t = 1 - Mathf.Clamp01(_headingTimer / _headingChangeTime);
        _currentHeading = Vector2.Lerp(_oldHeading, _targetHeading, t);
    }
}
