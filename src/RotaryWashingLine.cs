/*
 * Plays a left or right spin animation when something strikes the washing line. Both hit handlers
 * turn the collision-space point and velocity into scene space and pass them to _TriggerAnim. That
 * method decides the spin by which side of the hit's direction of travel the hit point lies,
 * relative to this object's position.
 */
using UnityEngine;

public class RotaryWashingLine : MonoBehaviour
{
    public Animation _animation = null;
    public string _spinLeftAnim = null;
    public string _spinRightAnim = null;

    // Use this for initialization
    void Start()
    {
        GardenItem gi = gameObject.GetComponent<GardenItem>();
        if (gi != null)
        {
            gi._pOnOverlapEvent += _OnGardenItemOverlap;
        }
    }

    private void _OnGardenItemOverlap(GardenItem item, float dt, MirevexPhysics.Collider2d otherCollider)
    {
        // Overlaps with a nonzero dt are ignored; only dt == 0 triggers the animation.
        if (dt == 0.0f)
        {
            // this is a barrier collision, so pass as such
            if (GardenInfo.Instance != null)
            {
                Vector3 collisionPoint = GardenInfo.Instance.CollisionToScenePoint(otherCollider.Position);
                Vector3 collisionVelocity = GardenInfo.Instance.CollisionToSceneDirection(otherCollider.Velocity);
                _TriggerAnim(collisionPoint, collisionVelocity);
            }
        }
    }

    private void OnCollisionEvent(GardenItem item, float hitMass, float hitSpeed, Vector2 hitDir, Vector2 hitPos, MirevexPhysics.Collider2d otherCollider)
    {
        if (GardenInfo.Instance == null) return;

        Vector3 sceneCollisionPoint = GardenInfo.Instance.CollisionToScenePoint(hitPos);
        // The collision-space direction is scaled by the hit speed, so _TriggerAnim receives a
        // scene-space velocity.
        Vector3 sceneCollisionVelocity = hitSpeed * GardenInfo.Instance.CollisionToSceneDirection(hitDir);
        _TriggerAnim(sceneCollisionPoint, sceneCollisionVelocity);
    }

    private void _TriggerAnim(Vector3 srcPos, Vector3 srcVel)
    {
        if (_animation != null)
        {
            srcPos -= transform.position;
            // Cross(up, v) equals (v.z, 0, -v.x), a horizontal vector to one side of the travel
            // direction. For v = (0, 0, 1), side is (1, 0, 0), so a hit offset of (0.5, 0, 0)
            // gives dot 0.5 and the right spin. The height of the hit point does not affect the
            // choice.
            Vector3 side = Vector3.Cross(Vector3.up, srcVel);

            float dot = Vector3.Dot(srcPos, side);

            // A dot product of exactly zero, including a zero velocity, falls through to the left
            // spin. A null clip name skips playback.
            if (dot > 0.0f)
            {
                if (_spinRightAnim != null) _animation.Play(_spinRightAnim);
            }
            else
            {
                if (_spinLeftAnim != null) _animation.Play(_spinLeftAnim);
            }
        }
    }
}
