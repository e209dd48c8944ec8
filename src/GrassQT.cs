/*
 * Holds a quadtree of world rectangles whose leaves each store a grass value sampled from a mask
 * texture's alpha at their centre. CreateInstance builds it recursively and stops at the given
 * depth or where a game area does not overlap. It can fold subtrees whose initial values sum to
 * zero into one empty leaf. Each update pass must begin with SetUpdateArgs, because UpdateGrassVal
 * reads its arguments from one static object shared by all trees. That pass returns the summed
 * change of the leaves it visits.
 */
using System;
using UnityEngine;

[Serializable]
public class GrassQT : ScriptableObject
{
    public float grassVal = -1f;
    public float totalInitGrassVal = -1f;

    public Rect _rect;
    public GrassQT[] _subs;
    static UpdateArgs _updateArgs = new UpdateArgs();

    public static void SetUpdateArgs(Rect mowerRect, Vector2 mowerPosUV, float mowerRadiusSq, float maxGrassDelta, float minGrassVal, Rect baseRect)
    {
        _updateArgs._mowerRect = mowerRect;
        _updateArgs._mowerPosUV = mowerPosUV;
        _updateArgs._mowerRadiusSq = mowerRadiusSq;
        _updateArgs._maxGrassDelta = maxGrassDelta;
        _updateArgs._minGrassVal = minGrassVal;
        _updateArgs._baseRect = baseRect;
    }

    /// <summary>
    /// Nodes built at depth 0, outside the game area, or folded as empty are all leaves.
    /// </summary>
    public bool _pIsLeafNode { get { return _subs == null || _subs.Length == 0; } }

    public Vector3 _pCentre { get { return new Vector3(_rect.center.x, 0f, _rect.center.y); } }

    public static GrassQT CreateInstance(Rect rect, int numSubDivs, Texture2D tex, Rect baseRect, bool isCullEmptyNodes, GameArea gameArea)
    {
        GrassQT grassQT = ScriptableObject.CreateInstance<GrassQT>();
        grassQT.Initialize(rect, numSubDivs, tex, baseRect, isCullEmptyNodes, gameArea);
        return grassQT;
    }

    public void CountNodes(ref int totalCount, ref int leafCount)
    {
        totalCount++;
        if (_pIsLeafNode)
        {
            leafCount++;
        }
        else if (_subs != null)
        {
            for (int i = 0; i < _subs.Length; ++i)
                _subs[i].CountNodes(ref totalCount, ref leafCount);
        }
    }

    void Initialize(Rect rect, int numSubDivs, Texture2D tex, Rect baseRect, bool isCullEmptyNodes, GameArea gameArea)
    {
        _rect = rect;
        _subs = null;

        // Subdivides while depth remains and the rectangle overlaps the game area, tested on XZ; a
        // depth of 6 gives at most 4^6 = 4096 leaves.
        if (numSubDivs > 0 && (gameArea == null || gameArea.DoesOverlapSceneRect(rect, v3 => new Vector2(v3.x, v3.z))))
        {
            _subs = new GrassQT[4];
            
            float x = rect.width * 0.5f;
            float y = rect.height * 0.5f;
            // Children are ordered top-left, bottom-left, top-right, bottom-right, where "bottom"
            // has the larger y.
            Rect topLeft = new Rect(rect.x, rect.y, x, y);
            Rect bottomLeft = new Rect(rect.x, rect.y+y, x, y);
            Rect topRight = new Rect(rect.x + x, rect.y, x, y);
            Rect bottomRight = new Rect(rect.x+x, rect.y+y, x, y);

            _subs[0] = CreateInstance(topLeft, numSubDivs-1, tex, baseRect, isCullEmptyNodes, gameArea);
            _subs[1] = CreateInstance(bottomLeft, numSubDivs - 1, tex, baseRect, isCullEmptyNodes, gameArea);
            _subs[2] = CreateInstance(topRight, numSubDivs - 1, tex, baseRect, isCullEmptyNodes, gameArea);
            _subs[3] = CreateInstance(bottomRight, numSubDivs - 1, tex, baseRect, isCullEmptyNodes, gameArea);

            totalInitGrassVal = _subs[0].totalInitGrassVal + _subs[1].totalInitGrassVal + _subs[2].totalInitGrassVal + _subs[3].totalInitGrassVal;
            // Exact zero test: only subtrees whose sampled alphas are all zero fold into a leaf
            // with value 0.
            if (isCullEmptyNodes && totalInitGrassVal == 0.0f)
            {
                _subs[0] = _subs[1] = _subs[2] = _subs[3] = null;
                _subs = null;
                grassVal = 0.0f;
            }
        }
        else
        {
            // Each leaf samples once, bilinearly, at its centre, which needs a readable texture.
            Vector2 uvPos = WorldToUV(rect.center, baseRect);
            Color c = tex.GetPixelBilinear(uvPos.x, uvPos.y);
            grassVal = c.a;
            totalInitGrassVal = grassVal;
        }        
    }

    /// <summary>
    /// Point (10,30) in rect (0,20,40,40) gives (0.25,0.25).
    /// </summary>
    private Vector2 WorldToUV(Vector2 worldPoint, Rect worldRect)
    {
        Vector2 uvPoint = new Vector2(worldPoint.x, worldPoint.y);
        uvPoint.x -= worldRect.x;
        uvPoint.y -= worldRect.y;
        uvPoint.x /= worldRect.width;
        uvPoint.y /= worldRect.height;
        return uvPoint;
    }

    public void RenderGizmos(float renderPosY, float renderAlpha)
    {
        if (_pIsLeafNode)
        {
            Vector3 c = new Vector3(_rect.center.x, renderPosY, _rect.center.y);
            float xR = _rect.width * 0.5f;
            float zR = _rect.height * 0.5f;
            Color clr = new Color(grassVal, grassVal, grassVal, renderAlpha);
            DebugDraw.DrawQuadImmediate(c - xR * Vector3.right + zR * Vector3.forward, c + xR * Vector3.right + zR * Vector3.forward, c + xR * Vector3.right - zR * Vector3.forward, c - xR * Vector3.right - zR * Vector3.forward, clr, Color.black);
        }
        else if (_subs != null)
        {
            for (int i = 0; i < _subs.Length; ++i)
                _subs[i].RenderGizmos(renderPosY, renderAlpha);
        }
    }

    public void ResetGrassVal()
    {
        // Leaves return to their sampled value; inner nodes get -1, the value they hold from
        // construction.
        if (_pIsLeafNode)
        {
            grassVal = totalInitGrassVal;
        }
        else
        {
            grassVal = -1f;
        }
        
        if (_subs != null)
        {
            foreach (GrassQT gqt in _subs)
                gqt.ResetGrassVal();
        }
    }

    public float GetTotalCollectableGrassVal(float maxMowDepth, Predicate<GrassQT> nodeFilter)
    {
        if (nodeFilter != null && !nodeFilter.Invoke(this))
            return 0f;

        float r = 0f;
        if (_pIsLeafNode)
        {
            // A leaf counts only what lies above maxMowDepth: an initial 0.9 with depth 0.3 adds
            // 0.6.
            if (totalInitGrassVal > maxMowDepth)
            {
                r = totalInitGrassVal - maxMowDepth;
            }
        }
        else if (_subs != null)
        {
            for (int i = 0; i < _subs.Length; ++i)
            {
                r += _subs[i].GetTotalCollectableGrassVal(maxMowDepth, nodeFilter);
            }
        }
        return r;
    }

    public float UpdateGrassVal()
    {
        // this function calculates what could be collected in order to guage level progress.
        float updateAmt = 0f;
        if (_pIsLeafNode)
        {
            // IS LEAF
            Vector2 centreUV = WorldToUV(_rect.center, _updateArgs._baseRect);
            float cache = grassVal;
            Vector2 diff = _updateArgs._mowerPosUV - centreUV;
            // Inside-circle test in UV space: a leaf whose centre is within the radius loses the
            // full step.
            updateAmt = Vector2.Dot(diff, diff) < _updateArgs._mowerRadiusSq ? -_updateArgs._maxGrassDelta : 0f;
            float unclampedVal = grassVal + updateAmt;
            // Grass never drops below the smaller of its current value and minGrassVal. With min
            // 0.3 and step 0.06, 0.8 becomes 0.74, 0.32 stops at 0.3, and 0.1 stays 0.1.
            grassVal = Mathf.Max(Mathf.Clamp(grassVal, 0f, _updateArgs._minGrassVal), unclampedVal);
            updateAmt = grassVal - cache;
        }
        else if (_subs != null)
        {
            // IS NOT LEAF
            foreach (GrassQT gqt in _subs)
            {
                // Skips child subtrees whose world rectangle misses the mower's square.
                if (!gqt._rect.Overlaps(_updateArgs._mowerRect))
                    continue;
                updateAmt += gqt.UpdateGrassVal();
            }
        }
        return updateAmt;
    }

    class UpdateArgs
    {
        public UpdateArgs()
        {
            _mowerRect = new Rect();
            _mowerPosUV = Vector2.zero;
            _mowerRadiusSq = 0f;
            _maxGrassDelta = 0f;
            _minGrassVal = 0f;
            _baseRect = new Rect();
        }

        public Rect _mowerRect;
        public Vector2 _mowerPosUV;
        public float _mowerRadiusSq;
        public float _maxGrassDelta;
        public float _minGrassVal;
        public Rect _baseRect;
    }
}
