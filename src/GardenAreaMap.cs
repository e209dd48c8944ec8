/*
 * Keeps a grid of garden cells over a unit-sized local area. Each cell is split into four
 * quadrants, and each quadrant stores a material id and a height. The grid is laid out either as a
 * Cartesian square or as a polar disc whose rows are rings. Changing the coordinate system or
 * either resolution through the properties rebuilds the array in CreateCells, which resamples each
 * new quadrant centre from the previous array and converts points between the two layouts when the
 * system changes. Scene positions are turned into local space, converted to polar when needed, and
 * mapped by GetCellAndQuad to a cell and quadrant for material and height queries, while selected
 * objects draw their cells as gizmos.
 */
using UnityEngine;
using System;

public class GardenAreaMap : MonoBehaviour
{
    /// <summary>
    /// Assigning these public fields directly does not rebuild _cells; only the CoordSystem, XRes
    /// and ZRes properties do.
    /// </summary>
    public ECoordSystem _coordSystem = ECoordSystem.Cartesian;
    public int _xRes = 1;
    public int _zRes = 1;
    /// <summary>
    /// Row-major storage: the cell at (x, z) lives at index z * _xRes + x, so the array length must
    /// match _xRes * _zRes.
    /// </summary>
    public Cell[] _cells;
    private float _cellAlpha = 0.5f;
    private bool _isHeightInterpolated;

    [UnityEngine.SerializeField]
    private float _minCellRadius = 0.0f;

    public enum ECoordSystem
    {
        Null   = 0,
        Cartesian,
        Polar,
        PolarNonUniform
    };

    [Serializable]
    public class Cell
    {
        /// <summary>
        /// Quadrants are numbered 0..3, with bit 0 set for the upper x half and bit 1 for the upper
        /// z half (see GetQuadFromInCellPos). Materials hold a GardenMaterialId cast to a byte.
        /// </summary>
        public byte _material0;
        public byte _material1;
        public byte _material2;
        public byte _material3;
        /// <summary>
        /// Heights are stored as signed hundredths, with the sbyte bit pattern kept in a byte; for
        /// example -0.25 becomes -25, then 231 (see SetCellHeight).
        /// </summary>
        public byte _height0;  // height values are in the range [-1.0, 1.0], it uses only 8 bits per cell so there are always some approximation errors
        public byte _height1;
        public byte _height2;
        public byte _height3;
    }

    /// <summary>
    /// The Cartesian local area is the unit square centred on the origin in x and z.
    /// </summary>
    static Vector3 _localMinPointCartesian = new Vector3(-0.5f, 0.0f, -0.5f);
    static Vector3 _localMaxPointCartesian = new Vector3( 0.5f, 0.0f,  0.5f);
    /// <summary>
    /// In the polar layout, x is the angle in turns from -0.5 to 0.5 and z is the radius from 0 to
    /// 0.5.
    /// </summary>
    static Vector3 _localMinPointPolar = new Vector3(-0.5f, 0.0f, 0.0f);
    static Vector3 _localMaxPointPolar = new Vector3( 0.5f, 0.0f, 0.5f);

    static bool IsCartesian(ECoordSystem system)
    {
        return (system == ECoordSystem.Cartesian);
    }

    static bool IsPolar(ECoordSystem system)
    {
        return (system == ECoordSystem.Polar || system == ECoordSystem.PolarNonUniform);
    }

    /// <summary>
    /// Rebuilds only on a real change, and assigns the field before OnCoordSystemChanged because
    /// CreateCells reads the new system from the field and the old one from its argument.
    /// </summary>
    public ECoordSystem _setCoordSystem
    {
        set
        {
            if (_coordSystem != value)
            {
                ECoordSystem oldVal = _coordSystem;
                _coordSystem = value;
                OnCoordSystemChanged(oldVal);
            }
        }
    }
    public ECoordSystem CoordSystem
    {
        get { return _coordSystem; }
        set { _setCoordSystem = value; }
    }
    public bool _isPolar
    {
        get
        {
            return IsPolar(_coordSystem);
        }
    }

    /// <summary>
    /// Same pattern as _setCoordSystem: the new value goes into the field and the old one is passed
    /// on, so the old array can still be indexed with its own width.
    /// </summary>
    private int _setXRes
    {
        set
        {
            if (_xRes != value)
            {
                int xoldVal = _xRes;
                _xRes = value;
                OnResChanged(xoldVal, _zRes);
            }
        }
    }

    public int XRes
    {
        get { return _xRes; }
        set { _setXRes = value; }
    }

    private int _setZRes
    {
        set
        {
            if (_zRes != value)
            {
                int zoldVal = _zRes;
                _zRes = value;
                OnResChanged(_xRes, zoldVal);
            }
        }
    }

    public int ZRes
    {
        get { return _zRes; }
        set { _setZRes = value; }
    }

    /// <summary>
    /// Does no bounds check; callers either loop within the grid or pass indices already checked by
    /// IsValidCell or GetCellAndQuad.
    /// </summary>
    private static Cell GetCell(Cell[] cells, int xRes, int x, int z)
    {
        return cells[z * xRes + x];
    }
    private Cell GetCell(int x, int z)
    {
        return GetCell(_cells, _xRes, x, z);
    }
    private void SetCell(int x, int z, Cell cell)
    {
        _cells[z * _xRes + x] = cell;
    }

    /// <summary>
    /// Min, max and size follow the current system, so they switch as soon as _coordSystem changes.
    /// </summary>
    private Vector3 _localMinPoint
    {
        get
        {
            return (_isPolar ? _localMinPointPolar : _localMinPointCartesian);
        }
    }
    private Vector3 _localMaxPoint
    {
        get
        {
            return (_isPolar ? _localMaxPointPolar : _localMaxPointCartesian);
        }
    }
    private Vector3 _localSize
    {
        get
        {
            return (_localMaxPoint - _localMinPoint);
        }
    }

    public float CellAlpha
    {
        get { return _cellAlpha; }
        set { _cellAlpha = value; }
    }

    // Use this for initialization
    void Start()
    {
        // With no arguments, CreateCells treats the current settings as the old ones, so an
        // already populated array of the same shape is resampled onto a fresh one rather than
        // discarded.
        CreateCells();
    }

    void RefreshCellInfo()
    {
    }

    void OnCoordSystemChanged(ECoordSystem oldSystem)
    {
        // Passing -1 keeps the current resolutions as the old ones, so only the coordinate
        // conversion applies.
        CreateCells(-1, -1, oldSystem);
    }

    void OnResChanged(int oldXRes, int oldZRes)
    {
        CreateCells(oldXRes, oldZRes, _coordSystem);
    }

    /// <summary>
    /// Replaces _cells with a fresh array of _xRes * _zRes empty cells. When a usable previous
    /// array exists, it then fills every quadrant of every new cell by looking up the material and
    /// height at that quadrant's centre in the old array, using the old resolution and system.
    /// Points that fall outside the old grid get GardenMaterialId.Null and height 0.
    /// </summary>
    public void CreateCells(int oldXRes = -1, int oldZRes = -1, ECoordSystem oldCoordSystem = ECoordSystem.Null)
    {
        // Kept so the old content can still be sampled after _cells is replaced.
        Cell[] oldCells = _cells;

        // unspecified params imply the old values
        if (oldXRes < 0) oldXRes = _xRes;
        if (oldZRes < 0) oldZRes = _zRes;
        if (oldCoordSystem == ECoordSystem.Null) oldCoordSystem = _coordSystem;

        // create the cell array
        _cells = new Cell[_xRes * _zRes];
        // With a zero resolution or a Null system, the array is left with zero length or null
        // entries and no resampling happens.
        if (_cells == null || _xRes <= 0 || _zRes <= 0 || _coordSystem == ECoordSystem.Null)
        {
            // nothing to do
            return;
        }

        for (int x = 0; x < _xRes; ++x)
        {
            for (int z = 0; z < _zRes; ++z)
            {
                SetCell(x, z, new Cell());
            }
        }

        // This is the radius of the centre of the first ring in the PolarNonUniform layout, used
        // as the arc radius when drawing polar gizmos. For example, with z max 0.5 and _zRes 4 it
        // is sqrt(0.5 * 0.25 / 4), about 0.177.
        _minCellRadius = Mathf.Sqrt(0.5f * _localMaxPoint.z * _localMaxPoint.z / _zRes);

        // construct the look-up array by inspecting the content of the old array
        if (oldCells != null && oldXRes > 0 && oldZRes > 0 && oldCoordSystem != ECoordSystem.Null)
        {
            Vector3 pos = Vector3.zero;
            GardenMaterialId mat = GardenMaterialId.Null;
            float height = 0.0f;
            Func<Vector3, Vector3> fnPoint;
            // New quadrant centres are in the new system's local coordinates, so they are
            // converted into the old system before the lookup. Switching between Polar and
            // PolarNonUniform leaves the point unchanged and lets GetCellAndQuad apply the old
            // system's radius mapping.
            if (IsPolar(_coordSystem) && IsCartesian(oldCoordSystem))
            {
                // CREATE POLAR FROM CARTESIAN
                fnPoint = PolarToCartesianPoint;
            }
            else if (IsCartesian(_coordSystem) && IsPolar(oldCoordSystem))
            {
                // CREATE CARTESIAN FROM POLAR
                fnPoint = CartesianToPolarPoint;
            }
            else
            {
                fnPoint = x => { return x; };
            }

            for (int x = 0; x < _xRes; ++x)
            {
                for (int z = 0; z < _zRes; ++z)
                {
                    if (GetCell(x, z) != null)
                    {
                        // a cell may be non-homegenous in which case we search for each quadrant of the cell point individually
                        for (int q = 0; q < 4; ++q)
                        {
                            // Sampling per quadrant keeps the detail of non-homogeneous cells; for
                            // example, quadrant 3 of cell (2, 1) is sampled at fractional
                            // coordinates (2.75, 1.75).
                            pos = GetCellLocalCentre(x, z, q);
                            pos = fnPoint(pos);

                            // search for ID
                            mat = LookUpMaterial(oldCells, oldXRes, oldZRes, oldCoordSystem, pos);
                            height = LookUpHeight(oldCells, oldXRes, oldZRes, oldCoordSystem, pos, _isHeightInterpolated);

                            // set the cell quadrant
                            SetCellMaterial(GetCell(x, z), q, mat);
                            SetCellHeight(GetCell(x, z), q, height);
                        }
                    }
                }
            }

        }
    }

    /// <summary>
    /// Returns the centre of quadrant q, or of the whole cell when q is outside 0..3.
    /// </summary>
    Vector3 GetCellLocalCentre(int x, int z, int q)
    {
        return GetCellLocalPoint(x, z, q, 0.5f, 0.5f);
    }

    /// <summary>
    /// dx and dz run 0..1 across the quadrant (or the whole cell when q is not 0..3) and are scaled
    /// by fs into fractional grid coordinates. For example, x=2, z=1, q=1, dx=dz=1 gives fx = 2.5 +
    /// 0.5 = 3.0 and fz = 1.0 + 0.5 = 1.5.
    /// </summary>
    Vector3 GetCellLocalPoint(int x, int z, int q, float dx, float dz)
    {
        float fx = (float)x;
        float fz = (float)z;
        float fs = 0.5f;

        switch (q)
        {
            case 0:
                break;
            case 1:
                fx += 0.5f;
                break;
            case 2:
                fz += 0.5f;
                break;
            case 3:
                fx += 0.5f;
                fz += 0.5f;
                break;
            default:
                fs = 1.0f;
                break;
        }

        fx += dx * fs;
        fz += dz * fs;

        return GetCellLocalPoint(fx, fz);
    }

    /// <summary>
    /// Maps fractional grid coordinates (0.._xRes, 0.._zRes) to local space by pairing 0 with the
    /// minimum point and the resolution with the maximum point. GetCellAndQuad pairs the same
    /// endpoints the other way round to go back.
    /// </summary>
    Vector3 GetCellLocalPoint(float fx, float fz)
    {
        Vector3 pos = Vector3.zero;
        pos.x = MathHelper.Lerp(0, _localMinPoint.x, _xRes, _localMaxPoint.x, fx); // x axis is common between the two systems
        pos.z = MathHelper.Lerp(0, _localMinPoint.z, _zRes, _localMaxPoint.z, fz);  // last parameter is same for both polar and cartesian

        // The radius squared grows linearly with fz, so the rings cover equal areas. With z max
        // 0.5 and _zRes 4, the ring boundaries fz 1, 2, 3 and 4 land at radii 0.25, 0.354, 0.433
        // and 0.5, replacing the linear value computed above.
        if (_coordSystem == ECoordSystem.PolarNonUniform)
        {
            // then set the radius to the sqrt of the linear parameter, so the
            // cells get larger as you move outwards
            pos.z = Mathf.Sqrt(fz * (_localMaxPoint.z * _localMaxPoint.z / _zRes));
        }

        return pos;
    }

    /// <summary>
    /// Takes the array together with its own resolution and system, so it also serves the old array
    /// during a rebuild; returns Null when the point falls outside that grid.
    /// </summary>
    static GardenMaterialId LookUpMaterial(Cell[] cells, int xRes, int zRes, ECoordSystem coordSystem, Vector3 localPos)
    {
        int x, z, q;

        if (GetCellAndQuad(xRes, zRes, coordSystem, localPos, out x, out z, out q))
        {
            return GetCellMaterial(GetCell(cells, xRes, x, z), q);
        }
        else
        {
            return GardenMaterialId.Null;
        }
    }

    /// <summary>
    /// Returns the stored height of the hit quadrant, or 0 when the point falls outside the grid.
    /// </summary>
    static float LookUpHeight(Cell[] cells, int xRes, int zRes, ECoordSystem coordSystem, Vector3 localPos, bool isInterpolate)
    {
        int x, z, q;

        float height = 0.0f;
        if (GetCellAndQuad(xRes, zRes, coordSystem, localPos, out x, out z, out q))
        {
            height = GetCellHeight(GetCell(cells, xRes, x, z), q);
        }

        return height;
    }

    /// <summary>
    /// Expects localPos already in the given coordinate system, i.e. angle in turns and radius for
    /// polar layouts. The integer part of each fractional coordinate picks the cell and the
    /// remainder picks the quadrant; x and z are assigned even when the result is false.
    /// </summary>
    static bool GetCellAndQuad(int xRes, int zRes, ECoordSystem coordSystem, Vector3 localPos, out int x, out int z, out int q)
    {
        // get the cell and quadrant
        Vector3 minPt = (IsPolar(coordSystem) ? _localMinPointPolar : _localMinPointCartesian);
        Vector3 maxPt = (IsPolar(coordSystem) ? _localMaxPointPolar : _localMaxPointCartesian);
        float fx = MathHelper.Lerp(minPt.x, 0, maxPt.x, (float)xRes, localPos.x);
        float fz = MathHelper.Lerp(minPt.z, 0, maxPt.z, (float)zRes, localPos.z);

        // for the polar, z (radius) is not linear - is the squareroot
        if (coordSystem == ECoordSystem.PolarNonUniform)
        {
            // Inverse of the radius mapping in GetCellLocalPoint. With zRes 4 and z max 0.5,
            // radius 0.3 gives 0.09 * 16 = 1.44, which is ring 1 with remainder 0.44, in the lower
            // z half.
            fz = (localPos.z * localPos.z) * (zRes / (maxPt.z * maxPt.z));
        }

        float ix = Mathf.Floor(fx);
        float iz = Mathf.Floor(fz);
        x = (int)ix;
        z = (int)iz;
        // Mathf.Floor is used rather than a cast so that negative coordinates become -1 and are
        // rejected below, instead of truncating to cell 0.
        q = GetQuadFromInCellPos(fx - ix, fz - iz);

        if (0 <= x && x < xRes &&
            0 <= z && z < zRes &&
            0 <= q && q < 4)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// x and z are the 0..1 position inside a cell; each coordinate at or above 0.5 sets one bit of
    /// the quadrant number, matching the offsets in GetCellLocalPoint.
    /// </summary>
    static int GetQuadFromInCellPos(float x, float z)
    {
        if (x < 0.5f)
        {
            // left
            if (z < 0.5f)
            {
                // up
                return 0;
            }
            else
            {
                // down;
                return 2;
            }
        }
        else
        {
            // right
            if (z < 0.5f)
            {
                // up
                return 1;
            }
            else
            {
                // down;
                return 3;
            }
        }
    }

    /// <summary>
    /// Any quadIndex outside 0..3, such as -1, writes all four quadrants.
    /// </summary>
    static void SetCellMaterial(Cell cell, int quadIndex, GardenMaterialId material)
    {
        switch (quadIndex)
        {
            case 0:
                cell._material0 = (byte)material;
                break;
            case 1:
                cell._material1 = (byte)material;
                break;
            case 2:
                cell._material2 = (byte)material;
                break;
            case 3:
                cell._material3 = (byte)material;
                break;
            default:
                cell._material0 = cell._material1 = cell._material2 = cell._material3 = (byte)material;
                break;
        }
    }

    /// <summary>
    /// Indices outside 0..3 read quadrant 0, which holds the whole-cell value once the cell is
    /// homogeneous.
    /// </summary>
    static GardenMaterialId GetCellMaterial(Cell cell, int quadIndex)
    {
        GardenMaterialId material = GardenMaterialId.Null;

        switch (quadIndex)
        {
            case 0:
            default:
                material = (GardenMaterialId)cell._material0;
                break;
            case 1:
                material = (GardenMaterialId)cell._material1;
                break;
            case 2:
                material = (GardenMaterialId)cell._material2;
                break;
            case 3:
                material = (GardenMaterialId)cell._material3;
                break;
        }

        return material;
    }

    /// <summary>
    /// Values are clamped, scaled by 100 and truncated toward zero, so the resolution is 0.01. For
    /// example, 0.257 is stored as 25 and read back as 0.25, while -0.257 becomes -25, whose byte
    /// pattern is 231.
    /// </summary>
    static void SetCellHeight(Cell cell, int quadIndex, float height)
    {
        // clamp to between -1.0(1.0) and convert to a byte (via sbyte)
        sbyte storedHeight;
        if (height < -1.0f)
        {
            storedHeight = -100;
        }
        else if (height > 1.0f)
        {
            storedHeight = 100;
        }
        else
        {
            storedHeight = (sbyte)(100 * height);
        }

        switch (quadIndex)
        {
            case 0:
                cell._height0 = (byte)storedHeight;
                break;
            case 1:
                cell._height1 = (byte)storedHeight;
                break;
            case 2:
                cell._height2 = (byte)storedHeight;
                break;
            case 3:
                cell._height3 = (byte)storedHeight;
                break;
            default:
                cell._height0 = cell._height1 = cell._height2 = cell._height3 = (byte)storedHeight;
                break;
        }
    }

    /// <summary>
    /// Reinterprets the byte as sbyte before dividing, so 231 reads back as -25 and then as -0.25.
    /// </summary>
    static float GetCellHeight(Cell cell, int quadIndex)
    {
        float height = 0.0f;

        switch (quadIndex)
        {
            case 0:
            default:
                height = (sbyte)cell._height0;
                break;
            case 1:
                height = (sbyte)cell._height1;
                break;
            case 2:
                height = (sbyte)cell._height2;
                break;
            case 3:
                height = (sbyte)cell._height3;
                break;
        }

        return height / 100.0f;
    }

    /// <summary>
    /// Copies quadrant 0 over the other three, so the whole cell takes quadrant 0's material and
    /// height.
    /// </summary>
    static void SetCellHomogeneous(Cell cell)
    {
        cell._material3 = cell._material2 = cell._material1 = cell._material0;
        cell._height3 = cell._height2 = cell._height1 = cell._height0;
    }

    /// <summary>
    /// Compares the stored bytes, so two heights count as equal when they truncate to the same
    /// hundredth.
    /// </summary>
    static bool IsCellHomogeneous(Cell cell)
    {
        return (cell._material0 == cell._material1 &&
                cell._material0 == cell._material2 &&
                cell._material0 == cell._material3 &&
                cell._height0   == cell._height1 &&
                cell._height0   == cell._height2 &&
                cell._height0   == cell._height3);
    }

    //
    // Public interface
    //

    public bool GetCell(Vector3 localPos, out int x, out int z, out int q)
    {
        // localPos is taken as a Cartesian local point and is converted to angle and radius for
        // polar layouts before the grid lookup.
        if (_isPolar)
        {
            localPos = CartesianToPolarPoint(localPos);
        }

        return GetCellAndQuad(_xRes, _zRes, _coordSystem, localPos, out x, out z, out q);
    }

    /// <summary>
    /// Checks the indices only against the current resolution; the public accessors below also
    /// guard against a null array or a null entry.
    /// </summary>
    public bool IsValidCell(int x, int z)
    {
        return (0 <= x && x < _xRes &&
                0 <= z && z < _zRes);
    }

    /// <summary>
    /// A q outside 0..3 sets all four quadrants, as in the static overload.
    /// </summary>
    public void SetCellMaterial(int x, int z, int q, GardenMaterialId material)
    {
        if (IsValidCell(x,z) && _cells != null && GetCell(x, z) != null)
        {
            SetCellMaterial(GetCell(x, z), q, material);
        }
    }
    public GardenMaterialId GetCellMaterial(int x, int z, int q)
    {
        if (IsValidCell(x, z) && _cells != null && GetCell(x, z) != null)
        {
            return GetCellMaterial(GetCell(x, z), q);
        }

        return GardenMaterialId.Null;
    }

    /// <summary>
    /// The static overload clamps the height to -1..1 and keeps it to hundredths.
    /// </summary>
    public void SetCellHeight(int x, int z, int q, float height)
    {
        if (IsValidCell(x, z) && _cells != null && GetCell(x, z) != null)
        {
            SetCellHeight(GetCell(x, z), q, height);
        }
    }
    public float GetCellHeight(int x, int z, int q)
    {
        if (IsValidCell(x, z) && _cells != null && GetCell(x, z) != null)
        {
            return GetCellHeight(GetCell(x, z), q);
        }

        return 0.0f;
    }

    public void HomogenizeCell(int x, int z)
    {
        if (IsValidCell(x, z) && _cells != null && GetCell(x, z) != null)
        {
            SetCellHomogeneous(GetCell(x, z));
        }
    }

    public bool IsCellHomogeneous(int x, int z)
    {
        // Both this method and IsCellHeterogeneous return false for invalid or missing cells, so
        // they are not plain negations of each other.
        return (IsValidCell(x, z) && _cells != null && GetCell(x, z) != null &&
                IsCellHomogeneous(GetCell(x, z)));
    }

    public bool IsCellHeterogeneous(int x, int z)
    {
        return (IsValidCell(x, z) && _cells != null && GetCell(x, z) != null &&
                !IsCellHomogeneous(GetCell(x, z)));
    }

    /// <summary>
    /// Returns Null when the array is missing or the point lies outside the grid, which includes
    /// points beyond the polar disc's radius.
    /// </summary>
    public GardenMaterialId GetMaterial(Vector3 scenePos)
    {
        GardenMaterialId material = GardenMaterialId.Null;

        if (_cells != null)
        {
            // get the mouse position in the local coord space
            Vector3 pos = transform.InverseTransformPoint(scenePos);
            if (_isPolar)
            {
                // pos.x is deg 0 - 360 by default, we need it to be -0.5f - 0.5f
                // so convert it to rotations instead, abs(turn-rot)
                pos = CartesianToPolarPoint(pos);
            }

            material = LookUpMaterial(_cells, _xRes, _zRes, _coordSystem, pos);
        }

        return material;
    }

    /// <summary>
    /// Returns 0 when the array is missing or the point lies outside the grid.
    /// </summary>
    public float GetHeight(Vector3 scenePos)
    {
        float height = 0.0f;

        if (_cells != null)
        {
            // get the mouse position in the local coord space
            Vector3 pos = transform.InverseTransformPoint(scenePos);
            if (_isPolar)
            {
                // pos.x is deg 0 - 360 by default, we need it to be -0.5f - 0.5f
                // so convert it to rotations instead, abs(turn-rot)
                pos = CartesianToPolarPoint(pos);
            }

            height = LookUpHeight(_cells, _xRes, _zRes, _coordSystem, pos, false);
        }

        return height;
    }

    //
    // Debug Render stuff
    //
    void OnDrawGizmosSelected()
    {
        RenderCells();
    }

    void RenderCells()
    {
        // Homogeneous cells are drawn once as a whole-cell shape. Other cells are drawn as four
        // quadrants without outlines, plus one outline around the whole cell.
        for (int x = 0; x < _xRes; ++x)
        {
            for (int z = 0; z < _zRes; ++z)
            {
                if (_cells != null && GetCell(x, z) != null)
                {
                    // draw homogenized as a simple cell plane
                    if (IsCellHomogeneous(GetCell(x, z)))
                    {
                        RenderCell(x, z, -1, Color.blue);
                    }
                    // otherwise we need to render all four quadrants alone, but also draw an outline around
                    // the cell to signify that it isn't homogeneous
                    else
                    {
                        RenderCell(x, z, 0, Color.clear);
                        RenderCell(x, z, 1, Color.clear);
                        RenderCell(x, z, 2, Color.clear);
                        RenderCell(x, z, 3, Color.clear);
                        RenderCellOutline(x, z, -1, Color.blue);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A q of -1 draws the whole cell using quadrant 0's height and material. The four corners are
    /// lifted by the stored height along local up. The colour comes from GardenMaterialManager when
    /// one exists (otherwise green), with alpha taken from _cellAlpha.
    /// </summary>
    void RenderCell(int x, int z, int q, Color outlineColour)
    {
        float height = GetCellHeight(GetCell(x, z), q);
        GardenMaterialId id = GetCellMaterial(GetCell(x, z), q);
        Color col = (GardenMaterialManager.Exists ? GardenMaterialManager.Instance.GetMaterialColour(id) : Color.green);
        col.a = _cellAlpha;

        Vector3 bottomLeftPoint = GetCellLocalPoint(x, z, q, 0.0f, 0.0f) + height * Vector3.up;
        Vector3 topLeftPoint = GetCellLocalPoint(x, z, q, 1.0f, 0.0f) + height * Vector3.up;
        Vector3 bottomRightPoint = GetCellLocalPoint(x, z, q, 0.0f, 1.0f) + height * Vector3.up;
        Vector3 topRightPoint = GetCellLocalPoint(x, z, q, 1.0f, 1.0f) + height * Vector3.up;

        // In the polar layout, the corners' x values are angles in turns and their z values are
        // radii. The sector therefore spans from the inner radius bottomLeftPoint.z to the outer
        // radius bottomRightPoint.z, between the two angles converted to radians and negated. The
        // last length is the first-ring radius times the angular width in radians, divided by 32
        // and then by the x scale.
        if (_isPolar)
        {
            float cellArcLength = _minCellRadius * Mathf.Abs(topRightPoint.x - bottomLeftPoint.x) * 2.0f * Mathf.PI / 32.0f;
            DebugDraw.DrawCircleSectorImmediate(bottomLeftPoint.y / transform.lossyScale.y * Vector3.up, Quaternion.Euler(90.0f, -90.0f, 0.0f), // only Quaternion with y rotation works, idk why
                                         bottomLeftPoint.z, bottomRightPoint.z,
                                         -topRightPoint.x * 2.0f * Mathf.PI, -bottomLeftPoint.x * 2.0f * Mathf.PI,
                                         cellArcLength / transform.lossyScale.x, // magic, of course there's an offset
                                         col, outlineColour, transform.TransformPoint);
        }
        else
        {
            // Corners are passed in cyclic order (bottom-left, bottom-right, top-right, top-left),
            // with transform.TransformPoint used to map them into the scene.
            DebugDraw.DrawQuadImmediate(bottomLeftPoint, bottomRightPoint, topRightPoint, topLeftPoint,
                                 col, outlineColour, transform.TransformPoint);
        }
    }

    /// <summary>
    /// Uses the same geometry as RenderCell but with a clear fill, so only the outline is drawn in
    /// colour.
    /// </summary>
    void RenderCellOutline(int x, int z, int q, Color colour)
    {
        float height = GetCellHeight(GetCell(x, z), q);

        Vector3 bottomLeftPoint = GetCellLocalPoint(x, z, q, 0.0f, 0.0f) + height * Vector3.up;
        Vector3 topLeftPoint = GetCellLocalPoint(x, z, q, 1.0f, 0.0f) + height * Vector3.up;
        Vector3 bottomRightPoint = GetCellLocalPoint(x, z, q, 0.0f, 1.0f) + height * Vector3.up;
        Vector3 topRightPoint = GetCellLocalPoint(x, z, q, 1.0f, 1.0f) + height * Vector3.up;

        if (_isPolar)
        {
            float cellArcLength = _minCellRadius * Mathf.Abs(topLeftPoint.x - bottomLeftPoint.x) * 2.0f * Mathf.PI / 32.0f;
            DebugDraw.DrawCircleSectorImmediate(bottomLeftPoint.y / transform.lossyScale.y * Vector3.up, Quaternion.Euler(90.0f, -90.0f, 0.0f), // only Euler Quaternion with y rotation works, idk why
                                         bottomLeftPoint.z, bottomRightPoint.z,
                                         -topLeftPoint.x * 2.0f * Mathf.PI, -bottomLeftPoint.x * 2.0f * Mathf.PI,
                                         cellArcLength / transform.lossyScale.x, // magic, of course there's an offset
                                         Color.clear, colour, transform.TransformPoint);
        }
        else
        {
            DebugDraw.DrawQuadImmediate(bottomLeftPoint, bottomRightPoint, topRightPoint, topLeftPoint,
                                 Color.clear, colour, transform.TransformPoint);
        }
    }

    /// <summary>
    /// x is an angle in turns measured from +z towards +x, z is the radius, and y is kept. For
    /// example, (0.25, y, 0.5) gives (0.5, y, about 0).
    /// </summary>
    static Vector3 PolarToCartesianPoint(Vector3 polar)
    {
        Vector3 cart = polar;
        polar.x *= 2.0f * Mathf.PI;  // needs to be in radians
        cart.x = polar.z * Mathf.Sin(polar.x);  // .z is the radius
        cart.z = polar.z * Mathf.Cos(polar.x);

        return cart;
    }

    /// <summary>
    /// Inverse of PolarToCartesianPoint: Atan2(x, z) gives the angle from +z in the range -π..π,
    /// and dividing by 2π turns it into -0.5..0.5, matching the polar x range.
    /// </summary>
    static Vector3 CartesianToPolarPoint(Vector3 cart)
    {
        Vector3 polar = cart;
        polar.x = Mathf.Atan2(cart.x, cart.z) / (2.0f * Mathf.PI); // write back into .x in rotations format
        polar.z = Mathf.Sqrt(cart.x * cart.x + cart.z * cart.z);
        return polar;
    }
}
