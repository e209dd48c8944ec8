/*
 * Runs every frame, in edit mode too. When both line paths are assigned, it loads their
 * scene-space vertices into a 2D GJK solver as shapes A and B, solves, and draws a red debug line
 * between the two result points.
 */
using UnityEngine;
using MirevexPhysics;

[ExecuteInEditMode]
public class GjkTest : MonoBehaviour
{
    public LinePath _shape1 = null;
    public LinePath _shape2 = null;

    private Gjk2dSolver _solver;

    void Awake()
    {
        _solver = new Gjk2dSolver();
    }

	// Update is called once per frame
	void Update ()
    {
        if (_shape1 != null && _shape2 != null)
        {
            DoTest();
        }
	}

    private void DoTest()
    {
        // Creates the solver on demand when _solver is still null.
        if (_solver == null) _solver = new Gjk2dSolver();

        // Clearing the solver first stops the vertices from piling up across frames, since each
        // frame adds every vertex again.
        _solver.Reset();

        foreach (LinePath.Vertex v in _shape1.Vertices)
        {
            _solver.AddVertexA(v.ScenePos);
        }

        foreach (LinePath.Vertex v in _shape2.Vertices)
        {
            _solver.AddVertexB(v.ScenePos);
        }

        _solver.Solve();

        Debug.DrawLine(_solver.ResultPointA, _solver.ResultPointB, Color.red);
    }
}
