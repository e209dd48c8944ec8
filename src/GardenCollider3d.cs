using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Solid 3D collider sized entirely by transform.lossyScale. It finds the lowest point or points of
/// a shape under a given rotation.
/// </summary>
public class GardenCollider3d : MonoBehaviour
{
    //--------------------------------------
    // State
    //--------------------------------------

    /// <summary>
    /// Shape of colliders currently supported, Sphere, Box or Cylinder
    /// </summary>
    public MirevexPhysics.ColliderShape _shape;

    //--------------------------------------
    // Accessors
    //--------------------------------------
    /// <summary>
    /// Shape of this instance
    /// </summary>
    public MirevexPhysics.ColliderShape Shape { get { return _shape; } }

    /// <summary>
    /// Extents of the objects bounds, half of the world space scale
    /// </summary>
    private Vector3     _extents { get { return 0.5f * transform.lossyScale; } }

    /// <summary>
    /// Extents of the objects bounds
    /// </summary>
    public Vector3      Extents { get { return _extents; } }

    /// <summary>
    /// Radius this collider
    /// </summary>
    public float        SphereRadius { get { return _shape == MirevexPhysics.ColliderShape.Sphere ? _extents.x : _extents.magnitude; } }

    /// <summary>
    /// Unit vector of the min/lowest z world corner of the colliders bounds for a given world space rotation
    /// </summary>
    /// <param name="r">World space orientation to test</param>
    public Vector3 GetLowestBoxCorner(Quaternion r)
    {
        Vector3 lowest = Vector3.zero;

        // Note: Comments below assume y is the world axis to test...

        // Take the world space y axis...
        // y = q * j * conjugate(q)

        // Expanded it is...
        //
        // (2.0 * r.x*r.y + 2.0 * r.w*r.z),
        // (1.0 - 2.0 * r.x*r.x - 2.0 * r.z*r.z),
        // (2.0 * r.y*r.z - 2.0 * r.w*r.x)
        //

        // The elements of y represent the projections/dot products of y axis onto the colliders corners
        // The min corner is then easily found by looking at the signs of the elements of y above
        //
        float dotY0 = 2.0f * r.x * r.y + 2.0f * r.w * r.z;
        // These three values are the world up axis seen in the box's local frame. A negative
        // component means the local axis points downward, so the lowest corner is on its positive
        // side.
        float dotY1 = 1.0f - 2.0f * r.x * r.x - 2.0f * r.z * r.z;
        float dotY2 = 2.0f * r.y * r.z - 2.0f * r.w * r.x;

        // The signs determine direction of the min corner along the world space axis
        lowest.x = -Mathf.Sign(dotY0);
        // Mathf.Sign returns 1 for 0, so an axis exactly level still picks the negative side.
        lowest.y = -Mathf.Sign(dotY1);
        lowest.z = -Mathf.Sign(dotY2);

        return lowest;
    }

    /// <summary>
    /// Returns the set of lowest box corners points in an orientation with enforced flatness
    /// Flatness is forced by returning more than one corner whenever one of the three world axis is within flatTolerance
    /// Returns unit vectors that must still be scaled by the extents and transformed by position.
    /// </summary>
    public int GetLowestBoxCorners(Quaternion r, Vector3[] corners, float flatTolerance)
    {
        float dotY0 = 2.0f * r.x*r.y + 2.0f * r.w*r.z;
        float dotY1 = 1.0f - 2.0f * r.x*r.x - 2.0f * r.z*r.z;
        float dotY2 = 2.0f * r.y*r.z - 2.0f * r.w*r.x;

        // corners must hold at least 4 entries: one base corner plus up to one extra for each
        // axis.
        corners[0].x = -Mathf.Sign(dotY0);
        corners[0].y = -Mathf.Sign(dotY1);
        corners[0].z = -Mathf.Sign(dotY2);

        int numCorners = 1;

        // When an axis is within flatTolerance of level, the mirrored corner is added. A box lying
        // flat therefore yields four corners and an edge yields two.
        if (Mathf.Abs(dotY0) <= flatTolerance) {
            corners[numCorners].x = -corners[0].x;
            corners[numCorners].y = corners[0].y;
            corners[numCorners].z = corners[0].z;
            ++numCorners;
        }

        if (Mathf.Abs(dotY1) <= flatTolerance) {
            corners[numCorners].x = corners[0].x;
            corners[numCorners].y = -corners[0].y;
            corners[numCorners].z = corners[0].z;
            ++numCorners;
        }

        if (Mathf.Abs(dotY2) <= flatTolerance) {
            corners[numCorners].x = corners[0].x;
            corners[numCorners].y = corners[0].y;
            corners[numCorners].z = -corners[0].z;
            ++numCorners;
        }

        return numCorners;
    }

    /// <summary>
    /// Min/lowest point of the colliders bounding cylinder for a given world space rotation
    /// It is the vector from the centre of the circular face towards the rim
    /// </summary>
    /// <param name="r">World space orientationa to test</param>
    public Vector3 GetLowestCylinderPoint(Quaternion r)
    {
        // Transform world space y axis into object space
        float dotY0 = 2.0f * r.x*r.y - 2.0f * r.w*r.z;
        // Note the sign differences from the box code: this builds the inverse rotation of world
        // up into local space.
        float dotY1 = 1.0f - 2.0f * r.x*r.x - 2.0f * r.z*r.z;
        float dotY2 = 2.0f * r.y*r.z + 2.0f * r.w*r.x;

        // Magnitude of X,Z components which are perperpendicular to Y component which dominates at low angles
        float mag = Mathf.Sqrt(dotY0 * dotY0 + dotY2 * dotY2);

        // Flip Y so that far surface point of circle face faces downwards
        if (dotY1 > 0.0f)
        {
            dotY0 = -dotY0;
            dotY1 = -dotY1;
            dotY2 = -dotY2;
        }

        // Scale X and Z by Y over the magnitude where the magnitude is not zero
        float nx = -mag;
        float ny = dotY1;
        float vx = 0.0f;
        float vz = 1.0f;
        // When the axis is exactly vertical, mag is 0 and the rim direction falls back to local
        // +z, which avoids dividing by zero.
        if (Mathf.Abs(mag) > 0.0f)
        {
            vx = ny * dotY0 / mag;	vz = ny * dotY2 / mag;
        }

        // The result is face centre plus radius times the rim direction. The radius is Extents.x
        // and the half height is Extents.y.
        return new Vector3(Extents.x * vx + Extents.y * dotY0,
                         Extents.x * nx + Extents.y * dotY1,
                         Extents.x * vz + Extents.y * dotY2);
    }

    /// <summary>
    /// Returns the set of lowest cylinder corner points in an orientation with enforced flatness
    /// Flatness is forced by returning more than one corner whenever the cylinder is within flatTolerance of lying flat
    /// Returns points scaled by the extents that must still be transformed by position.
    /// </summary>
    public int GetLowestCylinderPoints(Quaternion r, Vector3[] corners, float flatTolerance)
    {
        // Transform world space y axis into object space
        float dotY0 = 2.0f * r.x*r.y - 2.0f * r.w*r.z;
        float dotY1 = 1.0f - 2.0f * r.x*r.x - 2.0f * r.z*r.z;
        float dotY2 = 2.0f * r.y*r.z + 2.0f * r.w*r.x;

        // Magnitude of X,Z components which are perperpendicular to Y component which dominates at low angles
        float mag = Mathf.Sqrt(dotY0*dotY0 + dotY2*dotY2);

        // Flip Y so that far surface point of circle face faces downwards
        if (dotY1 > 0.0f) {
            dotY0 = -dotY0;
            dotY1 = -dotY1;
            dotY2 = -dotY2;
        }

        float nx = -mag;
        float ny = dotY1;

        //perpendicular component of corner towards the radial middle of the cylinder
        float vx = 0.0f;
        float vz = 1.0f;

        if (Mathf.Abs(mag) > 0.0f)
        {
            vx = ny * dotY0 / mag;	vz = ny * dotY2 / mag;
        }

        // First corner
        corners[0].x = Extents.x * vx + Extents.y * dotY0;
        corners[0].y = Extents.x * nx + Extents.y * dotY1;
        corners[0].z = Extents.x * vz + Extents.y * dotY2;
        int numCorners = 1;

        // A cylinder standing nearly upright on its side edge returns rim points on both faces.
        if (Mathf.Abs(dotY1) <= flatTolerance)
        {
            // Cylinder about to tip on its edge, force two points on the face edge
            corners[1].x = Extents.x * vx - Extents.y * dotY0;
            corners[1].y = Extents.x * nx - Extents.y * dotY1;
            corners[1].z = Extents.x * vz - Extents.y * dotY2;
            numCorners = 2;
        }
        else if (Mathf.Abs(nx) <= flatTolerance)
        {
            // Cylinder is parallel to a world space xz plane, force two further corners on the faces surface
            corners[1].x = Extents.x * -vz + Extents.y * dotY0;
            corners[1].y = Extents.x * nx + Extents.y * dotY1;
            corners[1].z = Extents.x * vx + Extents.y * dotY2;

            corners[2].x = Extents.x * vz + Extents.y * dotY0;
            corners[2].y = Extents.x * nx + Extents.y * dotY1;
            corners[2].z = Extents.x * -vx + Extents.y * dotY2;
            numCorners = 3;
        }

        return numCorners;
    }

    /// <summary>
    /// Immediately returns interator ienumarable corner points in world spave
    /// </summary>
    /// <param name="isForceFast"></param>
    /// <returns></returns>
    private IEnumerable<Vector3> _GetBoxCorners(bool isForceFast)
    {
        Vector3 halfSize = _extents;

        yield return transform.position - halfSize.x * transform.right - halfSize.y * transform.up - halfSize.z * transform.forward;
        yield return transform.position + halfSize.x * transform.right - halfSize.y * transform.up - halfSize.z * transform.forward;
        yield return transform.position - halfSize.x * transform.right + halfSize.y * transform.up - halfSize.z * transform.forward;
        yield return transform.position + halfSize.x * transform.right + halfSize.y * transform.up - halfSize.z * transform.forward;
        yield return transform.position - halfSize.x * transform.right - halfSize.y * transform.up + halfSize.z * transform.forward;
        yield return transform.position + halfSize.x * transform.right - halfSize.y * transform.up + halfSize.z * transform.forward;
        yield return transform.position - halfSize.x * transform.right + halfSize.y * transform.up + halfSize.z * transform.forward;
        yield return transform.position + halfSize.x * transform.right + halfSize.y * transform.up + halfSize.z * transform.forward;
    }

    /// <summary>
    /// Returns the point of the collider closest to the ground
    /// </summary>
    /// <param name="position">World space position</param>
    /// <param name="rotation">World space rotation</param>
    public Vector3 GetLowestPoint(Vector3 position, Quaternion rotation)
    {
        Vector3 lowest = Vector3.zero;     // world space lowest point on model of collider

        if (_shape == MirevexPhysics.ColliderShape.Sphere)
        {
            // Lowest point on sphere
            lowest = position + SphereRadius * Vector3.down;
        }
        else if (_shape == MirevexPhysics.ColliderShape.Box)
        {
            // Lowest corner of this box
            lowest = GetLowestBoxCorner(rotation);      // x, y and z will be 1 or -1
            // The unit corner is scaled by the half-extents, then rotated. For example, corner
            // (-1,-1,1) with extents (2,0.5,1) gives the local offset (-2,-0.5,1).
            lowest = position + rotation * Vector3.Scale(lowest, _extents);
        }
        else if (_shape == MirevexPhysics.ColliderShape.Cylinder)
        {
            // Lowest point on circular end of cylinder
            lowest = position + GetLowestCylinderPoint(rotation);
        }

        return lowest;
    }

    public int GetLowestPoints(Vector3 position, Quaternion rotation, /*in and out*/Vector3[] outPoints)
    {
        // Four is the largest count GetLowestBoxCorners can write.
        if (outPoints.Length < 4)
        {
            Debug.LogError("[GardenCollider3d] Points buffer too small");
            return 0;
        }

        int numPoints = 0;

        if (_shape == MirevexPhysics.ColliderShape.Sphere)
        {
            // Lowest point on sphere
            numPoints = 1;
            outPoints[0] = position + SphereRadius * Vector3.down;
        }
        else if (_shape == MirevexPhysics.ColliderShape.Box)
        {
            // The lowest faces corner, edge or face
            numPoints = GetLowestBoxCorners(rotation, outPoints, 0.0175f);

            // scale and position corners
            for (int i = 0; i < numPoints; ++i)
            {
                outPoints[i] = position + rotation * Vector3.Scale(outPoints[i], _extents);
            }
        }
        else if (_shape == MirevexPhysics.ColliderShape.Cylinder)
        {
            // Lowest point on circular end of cylinder
            numPoints = GetLowestCylinderPoints(rotation, outPoints, 0.0175f);

            // position corners
            for (int i = 0; i < numPoints; ++i)
            {
                outPoints[i] += position;
            }
        }

        return numPoints;
    }

    //--------------------------------------
    // Rendering/Debugging
    //--------------------------------------

    public void DebugRender(DebugDraw.EDrawLineFunc drawLineFunc, Color colour)
    {
        if (_shape == MirevexPhysics.ColliderShape.Sphere)
        {
            DebugDraw.DrawLineFunc = drawLineFunc;
            // Spheres are drawn as their bounding box.
            DebugDraw.DrawBox(Vector3.zero, new Vector3(0.5f, 0.5f, 0.5f), colour, transform);
        }
        else if (_shape == MirevexPhysics.ColliderShape.Box)
        {
            DebugDraw.DrawLineFunc = drawLineFunc;
            DebugDraw.DrawBox(Vector3.zero, new Vector3(0.5f, 0.5f, 0.5f), colour, transform);
        }
        else if (_shape == MirevexPhysics.ColliderShape.Cylinder)
        {
            DebugDraw.DrawLineFunc = drawLineFunc;
            DebugDraw.DrawCylinder(Vector3.zero, 0.5f, 1.0f, 0.2f, colour, transform.TransformPoint);
        }
    }

    private void OnDrawGizmosSelected()
    {
        DebugRender(DebugDraw.EDrawLineFunc.Gizmos, Color.blue);
    }
}
