// Stand-in for the studio framework: LinePath, a component holding a path of vertices (kept in its object's local space) with a radius.
using System.Collections.Generic;
using UnityEngine;

public class LinePath : MonoBehaviour
{
	public class Vertex
	{
		readonly LinePath _path;
		internal Vector3 _localPos;
		internal Vertex(LinePath path, Vector3 localPos) { _path = path; _localPos = localPos; }
		public Vector3 ScenePos { get { return _path.transform.TransformPoint(_localPos); } }
	}

	readonly List<Vertex> _vertices = new List<Vertex>();

	/// <summary>The path's points in local space as the scene gives them; Awake makes them the vertices.</summary>
	public Vector3[] _points = new Vector3[0];

	void Awake()
	{
		foreach (Vector3 point in _points) AddVertex(point, false);
	}

	public bool IsOpen { get; set; } = true;
	public bool IsClosed { get { return !IsOpen; } }
	/// <summary>Whether the path is meant flat on the ground (collision space).</summary>
	public bool Is2d { get; set; }
	public float Radius { get; set; }
	public IEnumerable<Vertex> Vertices { get { return _vertices; } }

	public void RemoveAllVertices() { _vertices.Clear(); }

	/// <summary>Adds a vertex given in scene space (isScenePos) or in this object's local space.</summary>
	public void AddVertex(Vector3 pos, bool isScenePos)
	{
		_vertices.Add(new Vertex(this, isScenePos ? transform.InverseTransformPoint(pos) : pos));
	}

	public void DrawGizmos(bool isSelected)
	{
		Color colour = isSelected ? Color.yellow : Color.white;
		for (int i = 0; i + 1 < _vertices.Count || (IsClosed && _vertices.Count > 2 && i < _vertices.Count); ++i) {
			Gizmos.color = colour;
			Gizmos.DrawLine(_vertices[i].ScenePos, _vertices[(i + 1) % _vertices.Count].ScenePos);
		}
	}
}
