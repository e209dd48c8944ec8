/*
 * Paints the mower's path into a 512×512 render texture that this object's camera targets and the
 * floor material reads as _PathMask. After each camera render, if the mower's UV position has
 * changed, it draws a quad from the last position to the new one, mirrored in x. Each quad's end
 * edge becomes the next quad's start edge, so the trail stays joined.
 */
using UnityEngine;

public class MowerTrack : MonoBehaviour {
	public Transform topLeft;
	public Transform bottomLeft;
	public Transform topRight;
	public Transform bottomRight;
    public Material brushMaterial;
    public Transform mower;

    private Vector2 _lastFrameUV;

    public MeshRenderer floorRenderer;
    public float thickness = 0.01f;

    Vector2 _lastQ1;
    Vector2 _lastQ2;
    bool _firstFrame = true;

    private RenderTexture _renderTexture;

	void Awake () 
    {
        _lastFrameUV = GetUVPosition(mower.position);
        _firstFrame = true;
        _renderTexture = new RenderTexture(512, 512, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default);
        camera.targetTexture = _renderTexture;
        floorRenderer.material.SetTexture("_PathMask", _renderTexture);
    }

    void OnDestroy ()
    {
        Destroy(_renderTexture);
    }
	
	void OnPostRender () 
    {
        Vector2 uvPosition = GetUVPosition(mower.position);

        if (uvPosition != _lastFrameUV)
        {
            GL.PushMatrix();
            GL.LoadOrtho();
            for (int i = 0; i < brushMaterial.passCount; ++i)
            {
                brushMaterial.SetPass(i);
                Vector2 diffVect = (uvPosition - _lastFrameUV).normalized;
                // Perpendicular to the direction of travel, so thickness is the half-width of the
                // stroke in UV units.
                diffVect = new Vector2(-diffVect.y, diffVect.x);
                Vector2 q1 = _lastFrameUV - diffVect * thickness;
                Vector2 q2 = _lastFrameUV + diffVect * thickness;
                Vector2 q3 = uvPosition - diffVect * thickness;
                Vector2 q4 = uvPosition + diffVect * thickness;
                // The first segment has no earlier edge, so it starts at its own start edge.
                if (_firstFrame)
                {
                    _lastQ1 = q1;
                    _lastQ2 = q2;
                }
                GL.Begin(GL.QUADS);
                GL.Vertex3(1.0f - _lastQ1.x, _lastQ1.y, 0.1f);
                GL.Vertex3(1.0f - q3.x, q3.y, 0.1f);
                GL.Vertex3(1.0f - q4.x, q4.y, 0.1f);
                GL.Vertex3(1.0f - _lastQ2.x, _lastQ2.y, 0.1f);
                GL.End();
                _lastQ1 = q3;
                _lastQ2 = q4;
            }
            GL.PopMatrix();
            _firstFrame = false;
        }
        _lastFrameUV = uvPosition;
    }

    /// <summary>
    /// Fraction of p along a→b, with the dot product taken in XZ: a=(0,0,0), b=(10,0,0),
    /// p=(2.5,0,7) gives 0.25. The result is 0 at a, 1 at b, and outside 0–1 beyond them.
    /// </summary>
    private float GetTPos(Vector3 a, Vector3 b, Vector3 p)
    {
        Vector3 ap = p - a;
        Vector3 ab = b - a;

        float mag2 = ab.sqrMagnitude;
        float dot = ap.x * ab.x + ap.z * ab.z;

        return dot / mag2;
    } 

	/// <summary>
	/// u runs along the top edge and v along the left edge, both measured from topLeft.
	/// </summary>
	public Vector2 GetUVPosition (Vector3 position) 
    {
        return new Vector2(GetTPos(topLeft.position, topRight.position, position), GetTPos(topLeft.position, bottomLeft.position, position));
	}
}
