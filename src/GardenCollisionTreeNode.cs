/*
 * Stores a copy of a MirevexPhysics binary partition tree as linked ScriptableObject nodes, and
 * can rebuild a runtime tree from that copy. InitFromCollisionTree copies bounds and split data,
 * and stores each collider as its owning MonoBehaviour. InitCollisionTree walks the stored nodes
 * and turns each behaviour back into its current _pCollider through IGardenCollisionOwner. Each
 * GardenCollider should therefore be initialized first, because entries whose collider is still
 * null are skipped. DebugRender draws the split lines over the scene and asks the colliders in
 * leaf nodes to draw themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/////////////////////////////////////////////////////////////////////////
public class GardenCollisionTreeNode : ScriptableObject
{
    /// <summary>
    /// Shared by all nodes; only the node set here draws its own bounds in red.
    /// </summary>
    public static GardenCollisionTreeNode _pDebugSelectedNode = null;

    public MirevexPhysics.Bounds2d    _bounds;

    /// <summary>
    /// A coordinate on the collision plane; _isVerticalSplit decides whether it is a y or an x
    /// value.
    /// </summary>
    public float                    _splitPosition = 0;
    public bool                     _isVerticalSplit = false;

    /// <summary>
    /// Kept apart from the list so that a node with no collider list can be told from one with an
    /// empty list.
    /// </summary>
    public bool                 _hasColliders = false;
    public List<MonoBehaviour>  _colliderBhvs = null;

    public GardenCollisionTreeNode _parent = null;
    public GardenCollisionTreeNode _behind = null;
    public GardenCollisionTreeNode _infront = null;

    /// <summary>
    /// Cleared in OnEnable and OnDisable, so the scene search runs again after the asset is
    /// re-enabled.
    /// </summary>
    private GardenInfo _cachedGardenInfo = null;

//--------------------------------------
// PROPERTIES
//--------------------------------------
    public GardenCollisionTreeNode Behind { get { return _behind; } }
    public GardenCollisionTreeNode Infront { get { return _infront; } }
    /// <summary>
    /// A node with only one child counts as a leaf when drawing.
    /// </summary>
    private bool _isPartitioned { get { return _behind != null && _infront != null; } }

    private GardenInfo _gardenInfo
    {
        get
        {
            // A live GardenInfo.Instance always wins; FindObjectOfType runs only when there is no
            // instance and nothing is cached.
            if (GardenInfo.Instance != null) {
                _cachedGardenInfo = GardenInfo.Instance;
            } else if (_cachedGardenInfo == null) {
                _cachedGardenInfo = FindObjectOfType(typeof(GardenInfo)) as GardenInfo;
            }
            return _cachedGardenInfo;
        }
    }

//--------------------------------------
// PUBLIC METHODS
//--------------------------------------
    public static GardenCollisionTreeNode CreateInstance()
    {
        return ScriptableObject.CreateInstance<GardenCollisionTreeNode>();
    }

    void OnEnable()
    {
        _cachedGardenInfo = null;
    }

    void OnDisable()
    {
        _cachedGardenInfo = null;
    }

    void OnDestroy()
    {
        // A node takes its subtree with it, so a rebuild leaves no orphaned ScriptableObjects.
        if (_behind != null) {
            DestroyImmediate(_behind);
        }
        if (_infront != null) {
            DestroyImmediate(_infront);
        }
    }

////////////////////////////////////////////////////////////////////////
// Developer Interface
//
// External scripts should only call the following methods
//

    public void InitFromCollisionTree(MirevexPhysics.CollisionTreeNode2d rootNode)
    {
        _InitFromCollisionTreeNode(rootNode);
    }

    public void InitCollisionTree(MirevexPhysics.CollisionTreeNode2d rootNode)
    {
        _InitCollisionTreeNode(rootNode);
    }

    private void _InitFromCollisionTreeNode(MirevexPhysics.CollisionTreeNode2d srcNode)
    {
        if (_behind != null) {
            // Existing children are destroyed first, so copying into the same node again replaces
            // the old subtree.
            DestroyImmediate(_behind); _behind = null;
        }

        if (_infront != null) {
            DestroyImmediate(_infront); _infront = null;
        }

        _bounds.Min = srcNode.Bounds.Min;
        _bounds.Max = srcNode.Bounds.Max;
        _isVerticalSplit = srcNode.IsVerticalSplit;
        _splitPosition = srcNode.SplitPosition;

        List<MirevexPhysics.Collider2d> colliders = srcNode.Colliders;
        if (colliders != null) {
            _hasColliders = true;
            _colliderBhvs = new List<MonoBehaviour>(colliders.Count);
            MonoBehaviour mb;
            foreach(MirevexPhysics.Collider2d col in colliders) {
                // Colliders whose owner is not a MonoBehaviour are dropped, so the stored list can
                // be shorter than the source.
                mb = col.Owner as MonoBehaviour;
                if (mb != null) {
                    _colliderBhvs.Add(mb);
                }
            }
        } else {
            _hasColliders = false;
            _colliderBhvs = null;
        }

        if (srcNode.Behind != null) {
            _behind = GardenCollisionTreeNode.CreateInstance();
            // Children get their parent link before they recurse into the matching source branch.
            _behind._parent = this;
            _behind._InitFromCollisionTreeNode(srcNode.Behind);
        }

        if (srcNode.Infront != null) {
            _infront = GardenCollisionTreeNode.CreateInstance();
            _infront._parent = this;
            _infront._InitFromCollisionTreeNode(srcNode.Infront);
        }
    }

    private void _InitCollisionTreeNode(MirevexPhysics.CollisionTreeNode2d dstNode)
    {
        // Builds a fresh Bounds2d from the stored bounds for the runtime node.
        dstNode.Bounds = new MirevexPhysics.Bounds2d(_bounds);
        dstNode.IsVerticalSplit = _isVerticalSplit;
        dstNode.SplitPosition = _splitPosition;

        if (_hasColliders) {
            // If _hasColliders is true but the list is null, dstNode.Colliders keeps whatever it
            // had.
            if (_colliderBhvs != null) {
                List<MirevexPhysics.Collider2d> colliders = new List<MirevexPhysics.Collider2d>(_colliderBhvs.Count);
                IGardenCollisionOwner owner;
                foreach (MonoBehaviour mb in _colliderBhvs) {
                    owner = mb as IGardenCollisionOwner;
                    // A behaviour that is missing or was never initialized is left out.
                    if (owner != null && owner._pCollider != null) {
                        colliders.Add(owner._pCollider);
                    }
                }
                dstNode.Colliders = colliders;
            }
        } else {
            dstNode.Colliders = null;
        }

        if (_behind != null) {
            // Runtime children are created only where a stored child exists.
            dstNode.Behind = new MirevexPhysics.CollisionTreeNode2d();
            _behind._InitCollisionTreeNode(dstNode.Behind);
        }
        if (_infront != null) {
            dstNode.Infront = new MirevexPhysics.CollisionTreeNode2d();
            _infront._InitCollisionTreeNode(dstNode.Infront);
        }
    }

    public void DebugRender(DebugDraw.EDrawLineFunc drawLineFunc)
    {
        // Nothing is drawn without a GardenInfo, because every point must be mapped into the scene
        // through it.
        if (_gardenInfo != null)
        {
            if (_pDebugSelectedNode == this) {
                DebugRenderBounds(drawLineFunc);
            }
            DebugRenderPartitions(_bounds.Min.x, _bounds.Max.x, _bounds.Min.y, _bounds.Max.y, drawLineFunc);
        }
    }

    private void DebugRenderBounds(DebugDraw.EDrawLineFunc drawLineFunc)
    {
        Vector3 v00 = Vector3.zero;
        Vector3 v01 = Vector3.zero;
        Vector3 v11 = Vector3.zero;
        Vector3 v10 = Vector3.zero;

        v00.x = _bounds.Min.x;
        v00.y = _bounds.Min.y;
        v11.x = _bounds.Max.x;
        v11.y = _bounds.Max.y;
        // The two other corners are built from the min and max coordinates; collision x and y
        // travel in a Vector3 with z at 0.
        v01.Set(v00.x, v11.y, 0);
        v10.Set(v11.x, v00.y, 0);

        v00 = _gardenInfo.CollisionToScenePoint(v00);
        v01 = _gardenInfo.CollisionToScenePoint(v01);
        v11 = _gardenInfo.CollisionToScenePoint(v11);
        v10 = _gardenInfo.CollisionToScenePoint(v10);

        DebugDraw.DrawLineFunc = drawLineFunc;
        DebugDraw.DrawLine(v00, v01, Color.red);
        DebugDraw.DrawLine(v01, v11, Color.red);
        DebugDraw.DrawLine(v11, v10, Color.red);
        DebugDraw.DrawLine(v10, v00, Color.red);
    }

    private void DebugRenderPartitions(float minX, float maxX, float minY, float maxY, DebugDraw.EDrawLineFunc drawLineFunc)
    {
        if (_isPartitioned)
        {
            Vector3 v0 = Vector3.zero;
            Vector3 v1 = Vector3.zero;
            if (_isVerticalSplit) {
                // A vertical split fixes y. For example, with bounds x 0..10 and y 0..4 and a
                // split at 2, the line runs from (0,2) to (10,2).
                v0.Set(minX, _splitPosition, 0);
                v1.Set(maxX, _splitPosition, 0);
            }
            else {
                v0.Set(_splitPosition, minY, 0);
                v1.Set(_splitPosition, maxY, 0);
            }

            v0 = _gardenInfo.CollisionToScenePoint(v0);
            v1 = _gardenInfo.CollisionToScenePoint(v1);
            DebugDraw.DrawLineFunc = drawLineFunc;
            DebugDraw.DrawLine(v0, v1, Color.blue);
            
            if (_infront != null) {
                if (_isVerticalSplit) {
                    // Infront takes the cell at or beyond the split, y 2..4 in that example, and
                    // behind takes y 0..2.
                    _infront.DebugRenderPartitions(minX, maxX, _splitPosition, maxY, drawLineFunc);
                } else {
                    _infront.DebugRenderPartitions(_splitPosition, maxX, minY, maxY, drawLineFunc);
                }
            }

            if (_behind != null) {
                if (_isVerticalSplit) {
                    _behind.DebugRenderPartitions(minX, maxX, minY, _splitPosition, drawLineFunc);
                } else {
                    _behind.DebugRenderPartitions(minX, _splitPosition, minY, maxY, drawLineFunc);
                }
            }
        }
        else if (_colliderBhvs != null)
        {
            // Only leaves draw colliders, so colliders kept on a partitioned node are not drawn
            // here.
            IGardenCollisionOwner owner;
            foreach (MonoBehaviour mb in _colliderBhvs) {
                owner = mb as IGardenCollisionOwner;
                if (owner != null) {
                    owner.OnDebugRender(drawLineFunc);
                }
            }
        }
    }
}
