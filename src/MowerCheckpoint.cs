/*
 * Marks a checkpoint as hit when the mower overlaps this object's GardenItem, listening to its
 * overlap event from Start. A directional checkpoint counts only when the mower's velocity points
 * along the checkpoint's forward axis. Once hit, the flag stays set until Reset.
 */
using UnityEngine;

public class MowerCheckpoint : MonoBehaviour
{
    public bool _isDirectional;

    private bool _isHit;

    //--------------------------------------------------------------------------------------------
    //  properties

    public bool IsHit { get { return _isHit; } }

    void Start()
    {
        GardenItem gi = gameObject.GetComponent<GardenItem>();
        if (gi != null) gi._pOnOverlapEvent += _OnGardenItemOverlap;
    }

    public void Reset()
    {
        _isHit = false;
    }

    //--------------------------------------------------------------------------------------------
    // private methods

    private void _OnGardenItemOverlap(GardenItem item, float dt, MirevexPhysics.Collider2d otherCollider)
    {
        // Ignores overlaps from anything that is not a mower collider, and all overlaps when no
        // mower facade exists.
        if (Facades<MowerFacade>.Instance != null && Facades<MowerFacade>.Instance.IsMowerCollider(otherCollider))
        {
            if (!_isHit)
            {
                if (_isDirectional == true)
                {
                    // A failed direction check leaves _isHit false, so a later overlap in the
                    // right direction can still register.
                    _isHit = _CheckHitDirectional();
                }
                else
                {
                    _isHit = true;
                }
            }
        }
    }

    private bool _CheckHitDirectional()
    {
        if (Facades<MowerFacade>.Instance != null)
        {
            Vector3 mowerVel = Facades<MowerFacade>.Instance._pMowerVelocity;

            // For example, with forward (0, 0, 1) and mower velocity (2, 0, -1) the dot product is
            // -1, so the hit is rejected. A zero velocity or a purely sideways pass also fails,
            // since the test needs a dot product above zero.
            float dot = Vector3.Dot(mowerVel, transform.forward);
            if (dot > 0.0f)
            {
                return true;
            }
        }
        return false;
    }
}
