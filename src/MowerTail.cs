/*
 * Keeps an ordered chain of tail nodes behind a mower and steps them on every physics tick. Each
 * node is anchored to the one before it, and the first is anchored to the mower itself through
 * IMowerTailNodeAnchor. Pooled waves travel down the chain and push impulses into the nodes they
 * pass. Items ride in the item-container nodes: they are placed front to back under a size and
 * gradient rule, and are ejected from the rearmost filled container, either on a timer set by the
 * item's share of the load or in bursts after a collision impulse. A fill mode spawns boost items
 * at a fixed period until one cannot be placed, and ReadConfig and WriteConfig move the tuning
 * values to and from a MowerConfig.
 */
using MirevexEngine;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using MirevexPhysics;
using Core.Audio;
using GameDefines;


//Mower tail
public class MowerTail : MonoBehaviour, IMowerTailNodeAnchor
{
    //Tail params
    public int _maxNodes;
    public float _nodeCollisionMassMultiplier = 1f;
    /// <summary>
    /// Start creates containers only up to this count, counting from the containers already found
    /// as children, so none are added if there are already this many.
    /// </summary>
    public int _initNumItemContainers;
    /// <summary>
    /// Read once in Awake to size the wave pool; StartWave logs a warning when Allocate returns no
    /// wave.
    /// </summary>
    public int _maxWaves = 4;
    /// <summary>
    /// Gravity points straight down with this magnitude, so 9.8 gives (0, -9.8, 0).
    /// </summary>
    public float _gravitySize = 9.8f;
    /// <summary>
    /// Scales the eject countdown: time = lambda * log2(total / remaining). With 10 units carried
    /// and a 5-unit item chosen, log2(10/5) = 1, so the item leaves after lambda seconds of Update
    /// time.
    /// </summary>
    public float itemEjectLambda = 4f;
    public bool _isItemCollectionEnabled = true;
    /// <summary>
    /// When false, Update runs no eject countdown and OnCollisionImpulse ejects nothing, but
    /// AddItem still places items.
    /// </summary>
    public bool _isItemEjectionEnabled = true;

    //Nodes
    private List<MowerTailNode> _nodes; //list of all tail nodes
    /// <summary>
    /// Holds only the nodes that are item containers, in the same front-to-back order as _nodes;
    /// placement and ejection both walk it by index.
    /// </summary>
    private List<MowerTailItemContainer> _itemContainers; //list of item container nodes
    /// <summary>
    /// Converted to world space by TransformPoint in _asAnchorPosition; the first node attaches at
    /// that point.
    /// </summary>
    public Vector3 _mowerAnchorOffset; //offset of local anchor relative to mower
    /// <summary>
    /// Also used by UpdateWaves to turn a wave's travelled distance into a node index.
    /// </summary>
    public float _nodeLength; //total length of node
    public float _nodeWidth; //node width
    public float _nodeHeight; //node height
    public float _nodeCollisionRadius; //only used if ground collisions are disabled
    public float _firstNodeMaxAngleDegrees; //max angle of the first tail node
    public float _nodeMaxAngleDegrees; //max angle on the other tail nodes
    public float _nodeSteerAngleMultiplier; //steer angle of mower is multiplied by this float for tail anchor
    public float _nodePosSmoothRate; //exponential smoothing rate of tail position on surface
    /// <summary>
    /// ReadConfig derives this as the dynamic friction divided by 0.75, so it always comes out one
    /// third larger.
    /// </summary>
    public float _nodeStaticFriction; //static friction between node and surface
    public float _nodeDynamicFriction; //dynamic friction between node and surface
    /// <summary>
    /// Setting _pItemContainerSize pushes this value to every container's MaxSize.
    /// </summary>
    public float _nodeSize; //total size of items a node can carry
    /// <summary>
    /// Checked in PlaceItem against the difference in size between a container and the one behind
    /// it.
    /// </summary>
    public float _maxNodeSizeGradient; //item container size gradient cannot exceed this float
    public float _nodeUpConstraintSpring; //spring constant of constraint holding node upright
    public float _nodeUpConstraintDamping; //damping constant of constraint holding node upright
    public float _nodeUpConstraintSpeedMph; //multiply up constraint spring and damping by 1 - (speed / this) to reduce vertical wobble at high speed
    public float _zeroGravityNodeSpeedMph; //node starts to use mower's velocity when mower's speed exceeds this
    public float _wobbleAngleDegrees; //amount of rotation of mower to simulate wobble
    public float _wobblePeriod; //oscillation period of the wobble
    public float _maxWobbleNodeSpeedMph; //scale down wobble as it gets faster than this

    //Number of nodes
    private int _numNodes => _nodes != null ? _nodes.Count : 0;

    //Terrain
    public float GroundHeight => GardenInfo.Exists ? GardenInfo.Instance.GroundHeight : 0;
    public float _pNodeCollisionMassMultiplier => _nodeCollisionMassMultiplier;
    /// <summary>
    /// Converts to radians, e.g. 30 degrees gives about 0.524.
    /// </summary>
    public float _pFirstNodeMaxAngle => _firstNodeMaxAngleDegrees * Mathf.Deg2Rad;
    public float _nodeMaxAngle => _nodeMaxAngleDegrees * Mathf.Deg2Rad;
    /// <summary>
    /// Recomputed from the current transform on every read, so it follows the mower.
    /// </summary>
    private Vector3 _asAnchorPosition => transform.TransformPoint(_mowerAnchorOffset);

    //Start
    private void Awake()
    {
        // _maxNodes only sets the starting capacity; both lists can still grow past it.
        _nodes = new List<MowerTailNode>(_maxNodes);
        _itemContainers = new List<MowerTailItemContainer>(_maxNodes);
        _waves = new ObjectPool<MowerTailWave>(_maxWaves, () => new MowerTailWave(), null);
        // Either component may be missing; later code then falls back to transform.forward, zero
        // anchor velocity and no tail shield.
        _mowerActor = GetComponent<MowerActor>();
        _mowerDynamics = GetComponent<MowerDynamics>();
    }

    void Start()
    {
        //Create item containers
        AddExistingNodes();
        if (_itemContainers != null)
        {
            for (int i = _itemContainers.Count; i < _initNumItemContainers; ++i)
            {
                CreateItemContainer();
            }
        }

        //Create items
        for (int i = 0; i < _initNumItems; ++i)
        {
            // Each created item is only listed here; RefreshItemPlacement below assigns all of
            // them to containers in one pass.
            CreateRandomItem();
        }
        RefreshItemPlacement();
    }

    //Updates
    void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;
        // Waves run before the nodes so that impulses pushed by a wave this tick are already
        // applied when the nodes are stepped.
        UpdateWaves(dt);
        UpdateNodes(dt);
    }

    void Update()
    {
        float dt = Time.deltaTime;
        if (_isItemEjectionEnabled)
        {
            UpdateItemEject(dt);
        }
        // The fill timer uses frame time, not the fixed step.
        UpdateFillTail(dt);
    }
    
    void LateUpdate()
    {
        DebugDrawNodes();        
    }

    //Add existing child nodes with MowerTailNode components
    private void AddExistingNodes()
    {
        // Unity's GetComponentsInChildren also returns a component on this GameObject and skips
        // inactive children; its hierarchy order becomes the chain order.
        MowerTailNode[] nodes = GetComponentsInChildren<MowerTailNode>();
        if (nodes != null)
        {
            foreach (var node in nodes)
            {
                // Guards against adding the same node twice if this is run again.
                if (!_nodes.Contains(node))
                {
                    AddNode(node);
                }
            }
        }
    }

    //Create item container and add it as a node
    private void CreateItemContainer()
    {
        if (_nodes != null)
        {
            // Named by the current node count, so a tail with two nodes names its next one
            // "node2".
            GameObject nodeObject = new GameObject("node" + _nodes.Count);
            if (nodeObject != null)
            {
                nodeObject.layer = MowerFacade._pMowerLayer;
                nodeObject.transform.parent = transform;

                MowerTailItemContainer itemContainer = nodeObject.AddComponent<MowerTailItemContainer>();
                if (itemContainer != null)
                {
                    AddNode(itemContainer);
                }
            }
        }
    }

    //Add node
    private void AddNode(MowerTailNode node)
    {
        // The index is taken before Add, so it equals the new node's position in _nodes.
        int index = _nodes.Count;
        _nodes.Add(node);
        var container = node as MowerTailItemContainer;
        if (container != null)
        {
            _itemContainers.Add(container);
        }
        // Index 0 hangs off the mower; every later node hangs off the node before it, whether or
        // not that node is a container.
        IMowerTailNodeAnchor anchor = index > 0 ? _nodes[index - 1] : (IMowerTailNodeAnchor)this;
        node.SetTail(this, index, anchor);
    }

    //IMowerTailNodeAnchor properties
    Vector3 IMowerTailNodeAnchor.Position => _asAnchorPosition;
    Quaternion IMowerTailNodeAnchor.Rotation => transform.rotation;
    Vector3 IMowerTailNodeAnchor.Up => transform.up;
    Vector3 IMowerTailNodeAnchor.Forward => GetNodeAnchorForward();
    /// <summary>
    /// The mower body's velocity at the anchor point, or zero without MowerDynamics.
    /// </summary>
    Vector3 IMowerTailNodeAnchor.Velocity => _mowerDynamics != null ? _mowerDynamics.GetVelocityAtPosition(_asAnchorPosition) : Vector3.zero;

    //Update nodes
    private void UpdateNodes(float dt)
    {
        if (_nodes != null)
        {
            int numNodes = _nodes.Count;
            // Steps nodes front to back, so each node is stepped after the node it is anchored to.
            for (int i = 0; i < numNodes; ++i)
            {
                _nodes[i].ManualUpdate(dt);
            }
        }
    }
    
    //Set item container size for all item containers
    private void SetItemContainerSize(float size)
    {
        // An unchanged size returns early and leaves the containers untouched.
        if (_nodeSize == size)
        {
            return;
        }
        _nodeSize = size;
        if (_itemContainers != null)
        {
            int numContainers = _itemContainers.Count;
            for (int i = 0; i < numContainers; ++i)
            {                
                _itemContainers[i].MaxSize = size;
            }
        }
    }



    //Debug draw nodes
    private void DebugDrawNodes()
    {
        if (_nodes != null)
        {
            int numNodes = _nodes.Count;
            for (int i = 0; i < numNodes; ++i)
            {
                _nodes[i].DebugDraw();
            }
        }
    }

    //Calculate total item container size
    private float CalculateTotalItemContainerSize()
    {
        float totalSize = 0f;
        if (_itemContainers != null)
        {
            for (int i = 0; i < _itemContainers.Count; ++i)
            {
                totalSize += _itemContainers[i].CurrentSize;
            }
        }
        return totalSize;
    }

    //Get mower tail wall collision params
    public RollingParticle.WallCollisionParams WallCollisionParams => _wallCollisionParams;
    private Vector3 _gravity => -_gravitySize * Vector3.up; 
    public Vector3 Gravity => _gravity;

    //Is item collection enabled?
    public bool IsItemCollectionEnabled
    {
        get { return _isItemCollectionEnabled; }
        set { _isItemCollectionEnabled = value; }
    }
    public bool _pIsItemEjectionEnabled
    {
        get { return _isItemEjectionEnabled; }
        set { _isItemEjectionEnabled = value; }
    }

    //Item container size
    public float _pItemContainerSize
    {
        get
        {
            return _nodeSize;
        }
        set
        {
            // Negative sizes are clamped to zero.
            SetItemContainerSize(Mathf.Max(value, 0f));
        }
    }

    //Item half life
    public float _pItemHalflife
    {
        get
        {
            return itemEjectLambda;
        }
        set
        {
            // Clamped to zero or more; at zero the eject time becomes zero, so any chosen item
            // leaves on the next Update.
            itemEjectLambda = Mathf.Max(value, 0f);
        }
    }



    //Create random item
    public int _initNumItems;
    public List<MowerTailItem> _items;
    private void CreateRandomItem()
    {
        if (_items != null && FurnitureManager.Exists)
        {
            //Create item
            GameObject itemObject = FurnitureManager.Instance.CreateRandomItem(transform.position, transform.rotation);

            if (itemObject != null)
            {
                //Add to list
                MowerTailItem item = itemObject.GetComponent<MowerTailItem>();
                if (item != null)
                {
                    _items.Add(item);
                }
            }
        }
    }

    //Add item
    public bool AddItem(MowerTailItem item)
    {
        bool isItemAdded = false;
        if (item != null)
        {
            // The item is listed before placement and removed again if no container takes it, so a
            // failed add leaves _items as it was.
            _items.Add(item);
            isItemAdded = PlaceItem(item);
            if (!isItemAdded)
            {
                _items.Remove(item);
            }
            else
            {
                item._pIsCollected = true;
                item._pWasEjected = false;
                // A successful add restarts ejection, so the chosen item and its countdown are
                // recomputed from the new total.
                InitItemEject();
            }
        }
        return isItemAdded;
    }

    //Remove item
    public void RemoveItem(MowerTailItem item)
    {
        if (item != null)
        {
            // Clearing the pending item makes the next Update choose another through
            // InitItemEject.
            if (_ejectItem == item)
            {
                _ejectItem = null;
            }
            _items.Remove(item);
            item.ParentNode = null;
        }
    }

    //Place item in container
    private bool PlaceItem(MowerTailItem item)
    {
        // Cleared first so that the return value reflects only this attempt.
        item.ParentNode = null;
        if (_itemContainers != null)
        {
            int numContainers = _itemContainers.Count;
            for (int i = 0; i < numContainers; ++i)
            {
                // Takes the first container, front to back, that has room and is either the last
                // one, empty, or would exceed the next container's size by no more than
                // _maxNodeSizeGradient. With a gradient of 2, sizes 3 and 1 and an item of 1:
                // 3+1-1 = 3 fails, then the second container gives 1+1-0 = 2 and takes the item.
                if (item.Size <= _itemContainers[i].RemainingSize &&
                    (i + 1 >= numContainers ||
                     _itemContainers[i].CurrentSize <= 0 ||
                     _itemContainers[i].CurrentSize + item.Size - _itemContainers[i + 1].CurrentSize <= _maxNodeSizeGradient))
                {
                    item.ParentNode = _itemContainers[i];
                    break;
                }
            }
        }
        // False when no container qualifies, including when there are no containers.
        return item.ParentNode != null;
    }

    //Refresh placement of items in containers
    private void RefreshItemPlacement()
    {
        //Clear container item references
        if (_items != null)
        {
            // Every item is detached first, then all are placed again in list order.
            foreach (var item in _items)
            {
                item.ParentNode = null;
            }
        }

        //Reassign item placement
        if (_items != null)
        {
            foreach (var item in _items)
            {
                PlaceItem(item);
            }
        }
    }

    //Item ejection
    private MowerTailItem _ejectItem;
    /// <summary>
    /// _ejectTime is the countdown target in seconds, and _ejectTimer is the time elapsed since the
    /// item was chosen.
    /// </summary>
    private float _ejectTime;
    private float _ejectTimer;

    //Begin item ejection process?
    private void InitItemEject()
    {
        ChooseEjectItem();
        // Any addition restarts the countdown from zero.
        _ejectTimer = 0f;
        RefreshItemEjectTime();
    }

    //Choose item to eject
    private void ChooseEjectItem(float maxSize = 0)
    {
        if (_itemContainers != null)
        {
            //Work backwards through containers
            for (int i=_itemContainers.Count - 1; i>=0; --i)
            {
                if (_itemContainers[i].CurrentSize > 0)
                {
                    _ejectItem = _itemContainers[i].ChooseRandomItem(maxSize);
                    break;
                }
            }
        }
    }

    //Refresh item eject time
    private void RefreshItemEjectTime()
    {
        if (_ejectItem != null)
        {
            // The countdown depends on the item's share of the load.
            float totalSize = CalculateTotalItemContainerSize();
            float remainSize = totalSize - _ejectItem.Size;
            // When the item is the whole load, the remainder is taken as 1. A lone 3-unit item
            // gives lambda * log2(3), and a lone 0.5-unit item gives log2(0.5) = -1, a negative
            // time that ejects at once.
            if (remainSize <= 0)
            {
                remainSize = 1f;
            }
            _ejectTime = itemEjectLambda * Mathf.Log(totalSize / remainSize, 2);
        }
    }

    //Update item ejection
    private void UpdateItemEject(float dt)
    {
        // With nothing pending, a choice is retried every frame until a container has content.
        if (_ejectItem == null)
        {
            InitItemEject();
        }

        if (_ejectItem != null)
        {
            _ejectTimer += dt;
            // Strictly greater, so a zero eject time still needs one positive dt. After the eject,
            // _ejectItem is null, and the next frame starts a new countdown.
            if (_ejectTimer > _ejectTime)
            {
                DoItemEject("timer");
            }
        }
    }

    //Really spit out a piece of item, since sometime you should
    private void DoItemEject(string context)
    {
        if (_ejectItem != null)
        {
            MowerTailItem item = _ejectItem;
            // The velocity is read first because RemoveItem clears ParentNode.
            Vector3 velocity = _ejectItem.ParentNode.Velocity;

            RemoveItem(_ejectItem);
            item._pIsCollected = false;
            item._pWasEjected = true;

            var gardenItem = item.GetComponent<GardenItem>();
            if (gardenItem != null)
            {
                // An item with dynamics is launched with its container's velocity; otherwise
                // StartDeath is called on it. An item without a GardenItem is only detached.
                if (gardenItem._pHasDynamics)
                {
                    gardenItem.StartDynamics(velocity, Vector3.zero);
                }
                else
                {
                    gardenItem.StartDeath();
                }
            }

        }
    }

    //Eject some item(s)
    private void EjectItems(float ejectSize, string context)
    {
        // Each pass subtracts the ejected item's size, so the total can overshoot the budget: with
        // a budget of 3 and two 2-unit items, both go. Each pass replaces any item pending on the
        // timer, and the loop ends with _ejectItem null, so the countdown restarts.
        while (ejectSize > 0)
        {
            ChooseEjectItem(ejectSize);
            if (_ejectItem == null)
            {
                break;
            }
            ejectSize -= _ejectItem.Size;
            DoItemEject(context);
        }
    }

    //Called after mower hits something solid
    private MowerActor _mowerActor;
    private MowerDynamics _mowerDynamics;
    public float sampleCollisionImpulseSize;
    public float sampleCollisionEjectSize;
    public void OnCollisionImpulse(float impulseSize)
    {
        if (_isItemEjectionEnabled)
        {
            //Apply tail shield
            if (_mowerActor != null)
            {
                // The impulse is passed through ApplyTailShields before it is turned into an eject
                // size.
                impulseSize = _mowerActor.ApplyTailShields(impulseSize);
            }

            //Calculate ejection size
            float ejectSize = MathHelper.Lerp(0, 0, sampleCollisionImpulseSize, sampleCollisionEjectSize, impulseSize);

            //Shake off some items
            EjectItems(ejectSize, "collision");
        }
    }

    //Waves
    private ObjectPool<MowerTailWave> _waves;
    public float _waveSpeed;
    public float _waveDecayRate;
    public RollingParticle.WallCollisionParams _wallCollisionParams;

    //Generate impulse to waggle tail
    public void StartWave(Vector3 impulse)
    {
        if (_waves != null)
        {
            // A wave comes from the fixed-size pool created in Awake.
            MowerTailWave wave = _waves.Allocate();
            if (wave != null)
            {
                wave.Start(impulse, _waveSpeed, _waveDecayRate);
            }
            else
            {
                Debug.LogWarning("[MowerTail] Failed to allocate wave");
            }
        }
    }

    //Update waves
    private void UpdateWaves(float dt)
    {
        if (_waves != null)
        {
            foreach (var wave in _waves.ActiveObjects)
            {
                float minn = wave.Position / _nodeLength;
                // Adding 0.5 before truncating rounds the wave's distance to the nearest node
                // index. With a node length of 1, a wave moving from 0.4 to 1.3 gives indices 0
                // and 1, so node 0 gets the impulse.
                int minNode = (int)(minn + 0.5f);

                wave.Update(dt);

                float maxn = wave.Position / _nodeLength;
                int maxNode = (int)(maxn + 0.5f);
                if (_nodes != null)
                {
                    // Nodes whose index the wave crossed during this update each get the impulse
                    // once, bounded by the node count.
                    for (int i = minNode; i < maxNode && i < _numNodes; ++i)
                    {
                        _nodes[i].ApplyImpulse(wave.Impulse, false);
                    }
                }

                // A wave is returned to the pool once it has passed the last node or its size has
                // reached zero.
                if (maxNode >= _numNodes || wave.Size == 0)
                {
                    _waves.Free(wave);
                }
            }
        }
    }

    //Reset
    public void Reset()
    {
        // Clears only the ejection state; nodes and carried items stay as they are.
        _ejectItem = null;
        _ejectTime = 0;
        _ejectTimer = 0;
    }

    //Read config
    public void ReadConfig(MowerConfig config)
    {
        if (config == null || config._tail == null)
            return;

        _maxNodes = config._tail._maxNodes;
        _mowerAnchorOffset = config._tail._mowerAnchorOffset;
        _nodeCollisionRadius = config._tail._nodeCollisionRadius;
        _nodeCollisionMassMultiplier = config._tail._nodeCollisionMassMultiplier;
        _nodeLength = config._tail._nodeLength;
        _nodeWidth = config._tail._nodeWidth;
        _nodeHeight = config._tail._nodeHeight;
        _firstNodeMaxAngleDegrees = config._tail._firstNodeMaxAngleDegrees;
        _nodeMaxAngleDegrees = config._tail._nodeMaxAngleDegrees;
        _nodeSteerAngleMultiplier = config._tail._nodeSteerAngleMultiplier;
        _nodePosSmoothRate = config._tail._nodePosSmoothRate;
        // Only one friction value is stored in the config; static friction is derived from it.
        _nodeStaticFriction = config._tail._nodeFriction / 0.75f;
        _nodeDynamicFriction = config._tail._nodeFriction;
        _nodeSize = config._tail._nodeSize;
        _maxNodeSizeGradient = config._tail._maxNodeSizeGradient;
        _nodeUpConstraintSpring = config._tail._nodeUpConstraintSpring;
        _nodeUpConstraintDamping = config._tail._nodeUpConstraintDamping;
        _nodeUpConstraintSpeedMph = config._tail._nodeUpConstraintSpeedMph;
        _zeroGravityNodeSpeedMph = config._tail._zeroGravityNodeSpeedMph;
        _wobbleAngleDegrees = config._tail._wobbleAngleDegrees;
        _wobblePeriod = config._tail._wobblePeriod;
        _maxWobbleNodeSpeedMph = config._tail._maxWobbleNodeSpeedMph;
        _maxWaves = config._tail._maxWaves;
        _waveSpeed = config._tail._waveSpeed;
        _waveDecayRate = config._tail._waveDecayRate;
        // Copies into the existing params instead of sharing the config's object.
        _wallCollisionParams.Copy(config._tail._wallCollisionParams);
        _gravitySize = config._tail._gravitySize;
        itemEjectLambda = config._tail._itemEjectLambda;
        sampleCollisionImpulseSize = config._tail._sampleCollisionImpulseSize;
        sampleCollisionEjectSize = config._tail._sampleCollisionEjectSize;
    }

    //Write config
    public void WriteConfig(MowerConfig config)
    {
        if (config == null || config._tail == null)
            return;

        config._tail._maxNodes = _maxNodes;
        config._tail._mowerAnchorOffset = _mowerAnchorOffset;
        config._tail._nodeCollisionRadius = _nodeCollisionRadius;
        config._tail._nodeCollisionMassMultiplier = _nodeCollisionMassMultiplier;
        config._tail._nodeLength = _nodeLength;
        config._tail._nodeWidth = _nodeWidth;
        config._tail._nodeHeight = _nodeHeight;
        config._tail._firstNodeMaxAngleDegrees = _firstNodeMaxAngleDegrees;
        config._tail._nodeMaxAngleDegrees = _nodeMaxAngleDegrees;
        config._tail._nodeSteerAngleMultiplier = _nodeSteerAngleMultiplier;
        config._tail._nodePosSmoothRate = _nodePosSmoothRate;
        // Only dynamic friction is written back, and ReadConfig rebuilds static friction from it.
        config._tail._nodeFriction = _nodeDynamicFriction;
        config._tail._nodeSize = _nodeSize;
        config._tail._maxNodeSizeGradient = _maxNodeSizeGradient;
        config._tail._nodeUpConstraintSpring = _nodeUpConstraintSpring;
        config._tail._nodeUpConstraintDamping = _nodeUpConstraintDamping;
        config._tail._nodeUpConstraintSpeedMph = _nodeUpConstraintSpeedMph;
        config._tail._zeroGravityNodeSpeedMph = _zeroGravityNodeSpeedMph;
        config._tail._wobbleAngleDegrees = _wobbleAngleDegrees;
        config._tail._wobblePeriod = _wobblePeriod;
        config._tail._maxWobbleNodeSpeedMph = _maxWobbleNodeSpeedMph;
        config._tail._maxWaves = _maxWaves;
        config._tail._waveSpeed = _waveSpeed;
        config._tail._waveDecayRate = _waveDecayRate;
        config._tail._wallCollisionParams.Copy(_wallCollisionParams);
        config._tail._gravitySize = _gravitySize;
        config._tail._itemEjectLambda = itemEjectLambda;
        config._tail._sampleCollisionImpulseSize = sampleCollisionImpulseSize;
        config._tail._sampleCollisionEjectSize = sampleCollisionEjectSize;
    }

    //Refresh tail params
    public void RefreshTailNodeParams()
    {
        if (_nodes == null)
        {
            return;
        }
        for (int i=0; i<_nodes.Count; ++i)
        {
            // Null entries are skipped; a destroyed Unity node also compares equal to null.
            if (_nodes[i] == null)
            {
                continue;
            }
            _nodes[i].RefreshTailParams();
        }
    }

    //Get anchor forward vector
    private Vector3 GetNodeAnchorForward()
    {
        if (_mowerDynamics == null)
        {
            return transform.forward;
        }
        float nodeSteerAngle = _mowerDynamics._pSteeringAngle;
        Vector3 mowerForward = _mowerDynamics._pForward;
        Vector3 mowerUp = _mowerDynamics._pUpAxis;
        // Rotates the mower's forward direction about its up axis by the steering angle times
        // _nodeSteerAngleMultiplier, so a multiplier of 0.5 halves the steer seen by the first
        // node.
        return MathHelper.RotateVector3(mowerForward, mowerUp, _nodeSteerAngleMultiplier * nodeSteerAngle);
    }

    //Fill tail?
    public void FillTail()
    {
        BeginFillingTail();
    }
    private bool _isFillingTail = false;
    public float _fillTailAddItemPeriod = 0.1f;
    private float _fillTailAddItemTimer;
    private void BeginFillingTail()
    {
        // The first item is added at once; if it fails, fill mode never starts.
        _isFillingTail = FillTailAddItem();
        if (_isFillingTail)
        {
            _fillTailAddItemTimer = _fillTailAddItemPeriod;
        }
    }
    private void EndFillingTail()
    {
        _isFillingTail = false;
    }
    private void UpdateFillTail(float dt)
    {
        if (_isFillingTail)
        {
            _fillTailAddItemTimer -= dt;
            // A long frame catches up several periods. With a period of 0.1, the timer at 0.1 and
            // dt of 0.25, the timer goes to -0.15, adds an item and goes to -0.05, then adds
            // another and goes to 0.05, so two items are added.
            while (_fillTailAddItemTimer <= 0f)
            {
                if (!FillTailAddItem())
                {
                    EndFillingTail();
                    break;
                }
                _fillTailAddItemTimer += _fillTailAddItemPeriod;
            }
        }
    }
    private bool FillTailAddItem()
    {
        if (Facades<ObjectSpawnFacade>.Instance == null)
        {
            return false;
        }
        int newChainIndex = 0;
        // Finds the first empty container, then steps back one. The spawn point is the last filled
        // container, or the first container when none are filled.
        for (; newChainIndex < _itemContainers.Count && _itemContainers[newChainIndex].CurrentSize > 0f; newChainIndex++)
        {
        }
        if(newChainIndex > 0)
        {
            newChainIndex--;
        }

        var nextItem = Facades<ObjectSpawnFacade>.Instance.Spawn(GameDefines.ESpawnObjectType.TAIL_BOOST_ITEMS, _itemContainers[newChainIndex].gameObject.transform.position);
        MowerTailItem tailItem = nextItem.GetComponent<MowerTailItem>();
        if (tailItem == null)
        {
            Debug.LogError("[MowerTail] Tail boost item '" + nextItem.name + "' is not a MowerTailItem");
            Facades<ObjectSpawnFacade>.Instance.Despawn(GameDefines.ESpawnObjectType.TAIL_BOOST_ITEMS, nextItem);
            return false;
        }

        var gardenItem = nextItem.GetComponent<GardenItem>();
        if(gardenItem == null)
        {
            Debug.LogError("[MowerTail] Tail boost item '" + nextItem.name + "' is not a GardenItem");
            Facades<ObjectSpawnFacade>.Instance.Despawn(GameDefines.ESpawnObjectType.TAIL_BOOST_ITEMS, nextItem);
            return false;
        }
        gardenItem._pHealth = 0f;
        // The spawned object is handed back to the spawner when no container accepts it, and the
        // false result ends fill mode.
        bool can_add = AddItem(tailItem);
        if(!can_add)
        {
            Facades<ObjectSpawnFacade>.Instance.Despawn(GameDefines.ESpawnObjectType.TAIL_BOOST_ITEMS, nextItem);
        }
        return can_add;
    }
}
