/*
 * Keeps one mask render texture per grass material and wears it down around the mower on every
 * physics step. Start swaps each material's _Mask texture for a render texture of the same size
 * and keeps the original, which OnDestroy puts back. Update copies the originals into the render
 * textures once, on its second call. FixedUpdate picks the material whose _SceneExtents rectangle
 * holds the mower's XZ position and maps the mower into that rectangle's 0–1 space. It passes the
 * result to the blit shader and the grass data, totals the returned amount, then blits the texture
 * onto itself.
 */
using UnityEngine;

public class GrassManager : MonoBehaviour {
	public const float MOW_RATE = 3.0f;
	public const float MOW_DEPTH_MAX = 0.3f;

	private static GrassManager _instance;
	public static GrassManager Instance {
		get { return _instance; }
	}

	/// <summary>
	/// Reads false, and ignores writes, while no instance is registered.
	/// </summary>
	public static bool DoUpdates
	{
		get { return _instance != null && (_instance.doUpdates); }
		set { if (_instance != null) _instance.doUpdates = value; }
	}
	
	public bool doUpdates = true;
	/// <summary>
	/// Start sets this to 1. The first Update lowers it to 0, the second runs ResetRenderTextures
	/// and leaves it at -1, and after that Update does nothing.
	/// </summary>
	private int initBlit = 0;
		
	public Material grassRenderTextureMaterial;
	public Material blitFlipMaterial;

    /// <summary>
    /// Per-material settings. flipBlit makes the original mask go through blitFlipMaterial when it
    /// is copied, and the grass data is serialized but hidden in the inspector.
    /// </summary>
    [System.Serializable]
    public class GrassMaterialInfo
    {
        public Material material;
        public bool flipBlit;
        [HideInInspector][SerializeField]
        private GrassData _grassData;
        public int quadTreeResolution = 6;

        public GrassData _pGrassData
        {
            get { return _grassData; }
            set { _grassData = value; }
        }
    }

	public GrassMaterialInfo[] sceneGrassMaterials;
	
	public bool visualizeQuadtree = true;
	public float quadtreeVisualY = 2.0f;
	public float quadtreeVisualAlpha = 0.5f;

    /// <summary>
    /// Running sum of the negated values that UpdateGrass returns on each step; ResetGrass does not
    /// clear it.
    /// </summary>
    public float _runningTotal = 0;
    public float _pRunningTotal { get { return _runningTotal; } }

	private RenderTexture[] _renderTextures;
	private int _numMaterials;
	private Texture[] _originalTextureReferences;
	/// <summary>
	/// World XZ rectangles read from each material's _SceneExtents as (x, y, width, height). They
	/// are used both to pick the current material and to map positions into texture space.
	/// </summary>
	private Rect[] _extentRects;
	private bool _initialized = false;

	//==================================================================================================================
	private void OnEnable() 
	{
		if(_instance == null)
		{
			_instance = this;
		}
	}

	private void OnDisable() 
	{
		if(_instance == this)
		{
			_instance = null;
		}
	}

	private void Start() { 
		// Every entry needs a material with both _Mask and _SceneExtents set. Each render texture
		// takes its mask's width and height and has a 16-bit depth buffer.
		_numMaterials = sceneGrassMaterials.Length;

		_renderTextures = new RenderTexture[_numMaterials];
		_originalTextureReferences = new Texture[_numMaterials];
		_extentRects = new Rect[_numMaterials];

		for(int i=0; i<_numMaterials; i++)
		{
			Texture t = sceneGrassMaterials[i].material.GetTexture("_Mask");
			Vector4 extents = sceneGrassMaterials[i].material.GetVector("_SceneExtents");
			_extentRects[i] = new Rect(extents.x, extents.y, extents.z, extents.w);

			_originalTextureReferences[i] = t;

			_renderTextures[i] = new RenderTexture(t.width, t.height, 16);
			_renderTextures[i].Create();
			

			// From here on the material samples the render texture, so every blit into it shows at
			// once.
			sceneGrassMaterials[i].material.SetTexture("_Mask", _renderTextures[i]);
		}
		_initialized = true;
		initBlit = 1;
	}

	private void OnDestroy() {
		for(int i=0; i<_numMaterials; i++)
		{
			// Puts the original mask back, so the material is not left pointing at the texture
			// destroyed on the next line.
			sceneGrassMaterials[i].material.SetTexture("_Mask", _originalTextureReferences[i]);		
			Destroy(_renderTextures[i]);
		}
	}

	private void Update() {
		if (initBlit >= 0)
		{
			if (initBlit == 0)
			{
				ResetRenderTextures();
			}
			initBlit--;
		}
    }

	private void FixedUpdate() {
		DoUpdate(Time.fixedDeltaTime);
	}

	private void DoUpdate(float dt) {
		// No mowing while updates are off, before Start has built the textures, or while the
		// garden reports damage as disabled.
		if (!doUpdates)
		{
			return;
		}

		if (!_initialized)
		{
			return;
		}

		if (GardenInfo.Exists && GardenInfo.Instance._pIsDamageDisabled)
		{
			return;
		}

		int idx = GetCurrentMaterialIndex();
		if (idx != -1 && Facades<MowerFacade>.Instance != null && Facades<MowerFacade>.Instance._pIsMowerCreated)
		{
			Vector3 worldPos = Facades<MowerFacade>.Instance._pMowerPosition;
			Vector2 mowerPos = new Vector2(worldPos.x, worldPos.z);
			Vector3 worldRight = Facades<MowerFacade>.Instance._pMowerRight;
			Vector2 MowerPositionInScene = mowerPos;

            float mowingRadius = Facades<MowerFacade>.Instance._pMowingRadius;
            // World-space square of side twice the radius around the mower; a mower at (10,5) with
            // radius 1 gives Rect(9,4,2,2).
            Rect worldMowerRect = new Rect(mowerPos.x - mowingRadius, mowerPos.y - mowingRadius, 2.0f * mowingRadius, 2.0f * mowingRadius);
            // Maps the mower into the material's 0–1 texture space: extents (0,0,50,40) and mower
            // (25,10) give (0.5,0.25).
            mowerPos.x -= _extentRects[idx].x;
			mowerPos.y -= _extentRects[idx].y;
			mowerPos.x /= _extentRects[idx].width;
			mowerPos.y /= _extentRects[idx].height;

			float mowerRadius = RadiusAtPositionToShaderRadius(idx, mowingRadius);

			// With a 0.02 s fixed step, up to 0.06 is removed this step.
			float delta = MOW_RATE * dt;

			// Packs u, v, the squared normalized radius and the step amount for the render-texture
			// shader.
			Vector4 playerPos = new Vector4(mowerPos.x, mowerPos.y, mowerRadius, delta);

            sceneGrassMaterials[idx]._pGrassData._pPlayerPos = MowerPositionInScene;
			grassRenderTextureMaterial.SetVector("_PlayerPos", playerPos);

            // The negation turns the returned change into a collected amount, which is added to
            // the total and raised as an event.
            float deltaVal = -sceneGrassMaterials[idx]._pGrassData.UpdateGrass(worldMowerRect, mowerPos, mowerRadius, delta, MOW_DEPTH_MAX, _extentRects[idx]);
            _runningTotal += deltaVal;
            GameplayEvents._pGrassCollected.OnEvent(deltaVal, dt);

			// The texture is both source and target of the blit, and the call declares that
			// rendering into it without clearing it first is intended.
			_renderTextures[idx].MarkRestoreExpected();
			Graphics.Blit(_renderTextures[idx], _renderTextures[idx], grassRenderTextureMaterial);
		}
	}

	/// <summary>
	/// Normalizes the radius the same way as RadiusAtPositionToShaderRadius, then returns 0.1 over
	/// its square. Radius 2 in 50-wide extents gives 0.04, so 0.1 / 0.0016 = 62.5. Returns 0
	/// outside every extent.
	/// </summary>
	private float RadiusAtPositionToBurnShaderRadius(Vector3 position, float radius)
	{
		int idx = GetCurrentMaterialIndex(position);

		if(idx == -1)
		{
			return 0f;	
		}

		float extent = Mathf.Max(_extentRects[idx].width, _extentRects[idx].height);

		radius /= extent;

		return 0.1f / (radius * radius); 
	}

	private float RadiusAtPositionToShaderRadius(Vector3 position, float radius)
	{
		int idx = GetCurrentMaterialIndex(position);

		if(idx == -1)
		{
			return 0f;	
		}

		return RadiusAtPositionToShaderRadius(idx, radius);
	}

	/// <summary>
	/// Divides by the larger of the extent's width and height, then squares the result so it
	/// compares with squared UV distances; radius 2 in 50×40 extents gives (2/50)² = 0.0016.
	/// </summary>
	private float RadiusAtPositionToShaderRadius(int materialIndex, float radius)
	{
		if (materialIndex == -1)
		{
			return 0f;
		}

		float extent = Mathf.Max(_extentRects[materialIndex].width, _extentRects[materialIndex].height);

		radius /= extent;

		return radius * radius;
	}

	/// <summary>
	/// Returns the first extent, in array order, that holds the mower's XZ position, so where
	/// extents overlap the lower index wins. Returns -1 with no mower, before Start, or when no
	/// extent holds it.
	/// </summary>
	private int GetCurrentMaterialIndex()
	{
        if (Facades<MowerFacade>.Instance == null || !Facades<MowerFacade>.Instance._pIsMowerCreated)
        {
            return -1;
        }

		if (sceneGrassMaterials == null)
		{
			return -1;
		}

		if (_extentRects == null)
		{
			return -1;
		}

        Vector3 worldPos = Facades<MowerFacade>.Instance._pMowerPosition;
		Vector2 mowerPos = new Vector2(worldPos.x, worldPos.z);

		for(int i=0; i<_extentRects.Length; i++)
		{
			if(_extentRects[i].Contains(mowerPos))
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Same lookup for any position, with no mower needed.
	/// </summary>
	private int GetCurrentMaterialIndex(Vector3 bespokePos)
	{
		if (sceneGrassMaterials == null)
		{
			return -1;
		}

		if (_extentRects == null)
		{
			return -1;
		}

		Vector2 mowerPos = new Vector2(bespokePos.x, bespokePos.z);
		
		for(int i=0; i<_extentRects.Length; i++)
		{
			if(_extentRects[i].Contains(mowerPos))
			{
				return i;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Marks the four corners of each material's extents at y = 0, green for the one holding the
	/// mower. Quadtree gizmos are drawn only for the current material in play mode, and for every
	/// material with grass data in edit mode.
	/// </summary>
	private void OnDrawGizmos() 
	{
		if (!doUpdates)
		{
			return;
		}
		
		if (sceneGrassMaterials == null)
			return;

		for (int i = 0; i < sceneGrassMaterials.Length; i++)
		{
			if (sceneGrassMaterials[i] == null || sceneGrassMaterials[i].material == null)
				continue;

			if (sceneGrassMaterials[i].material.HasProperty("_SceneExtents"))
			{
				Vector4 extents = sceneGrassMaterials[i].material.GetVector("_SceneExtents");
				Rect extentRect = new Rect(extents.x, extents.y, extents.z, extents.w);

				Gizmos.color = Color.white;

                if (Facades<MowerFacade>.Instance != null && Facades<MowerFacade>.Instance._pIsMowerCreated)
				{
                    Vector3 worldPos = Facades<MowerFacade>.Instance._pMowerPosition;
					Vector2 mowerPos = new Vector2(worldPos.x, worldPos.z);

					if (extentRect.Contains(mowerPos))
					{
						Gizmos.color = Color.green;
					}
				}
				
				Gizmos.DrawSphere(new Vector3(extents.x, 0f, extents.y), 0.5f);
				Gizmos.DrawSphere(new Vector3(extents.x + extents.z, 0f, extents.y), 0.5f);
				Gizmos.DrawSphere(new Vector3(extents.x + extents.z, 0f, extents.y + extents.w), 0.5f);
				Gizmos.DrawSphere(new Vector3(extents.x, 0f, extents.y + extents.w), 0.5f);
			}
		}

		if (visualizeQuadtree)
		{
			if (Application.isPlaying)
			{
				int idx = GetCurrentMaterialIndex();

				if (idx != -1)
				{
					sceneGrassMaterials[idx]._pGrassData.RenderGizmos(quadtreeVisualY, quadtreeVisualAlpha);
				}
			}
			else
			{
                for (int i = 0; i < sceneGrassMaterials.Length; i++)
                {
                    if (sceneGrassMaterials[i]._pGrassData != null)
                        sceneGrassMaterials[i]._pGrassData.RenderGizmos(quadtreeVisualY, quadtreeVisualAlpha);
                }
			}
		}
	}

    public float ComputeTotalCollectableGrass(GameArea gameArea)
    {
        float r = 0f;
        if (sceneGrassMaterials != null)
        {
            foreach (GrassMaterialInfo mat in sceneGrassMaterials)
            {
                if (mat._pGrassData != null)
                {
                    // The filter passes every non-leaf node so the traversal goes on, and admits a
                    // leaf only when no game area is given or the area holds the leaf's centre.
                    r += mat._pGrassData.GetTotalCollectableGrass(MOW_DEPTH_MAX, node => !node._pIsLeafNode || gameArea == null || gameArea.DoesContainScenePoint(node._pCentre));
                }
            }
        }
        return r;
    }

	/// <summary>
	/// Returns both the visible masks and the stored grass values to their starting state.
	/// </summary>
	public void ResetGrass()
	{
		ResetRenderTextures();
		ResetGrassData();
	}
	
	private void ResetRenderTextures()
	{
		for (int i = 0; i < _numMaterials; i++)
		{
			if(sceneGrassMaterials[i].flipBlit)
			{
				// flipBlit entries are copied through blitFlipMaterial; the others are copied
				// straight.
				Graphics.Blit(_originalTextureReferences[i], _renderTextures[i], blitFlipMaterial);
			}
			else
			{
				Graphics.Blit(_originalTextureReferences[i], _renderTextures[i]);
			}
		}
	}

	private void ResetGrassData()
    {
        for (int i = 0; i < _numMaterials; i++)
        {
            sceneGrassMaterials[i]._pGrassData.ResetGrass();
        }
	}
}
