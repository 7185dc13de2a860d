/*
 * Draws a list of points on the attached LineRenderer as a smoothed curve. SetPointsToLine copies
 * the points, compares each one with linePositionsOld, and passes them to LineSmoother.SmoothLine
 * when any point differs. Clear empties both arrays.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class CurvedLineRenderer : MonoBehaviour
{
    private LineRenderer line;

    public float lineSegmentSize = 0.15f;

    private Vector3[] linePositions = new Vector3[0];

    private Vector3[] linePositionsOld = new Vector3[0];

    void Start()
    {
        line = GetComponent<LineRenderer>();
    }

    public void Clear()
    {
        linePositions = new Vector3[0];
        linePositionsOld = new Vector3[0];
    }

    public void SetPointsToLine(List<Vector3> positions)
    {
        // The renderer is fetched again here, so this works even when it is called before Start
        // has run.
        if (line == null)
        {
            line = GetComponent<LineRenderer>();
        }

        this.linePositions = new Vector3[positions.Count];

        for (int i = 0; i < positions.Count; i++)
        {
            linePositions[i] = positions[i];
        }

        // A new array holds only zero vectors, so after the count changes, any point that is not
        // at the origin counts as changed.
        if (linePositionsOld.Length != this.linePositions.Length)
        {
            linePositionsOld = new Vector3[this.linePositions.Length];
        }

        bool linesChanged = false;

        for (int i = 0; i < linePositions.Length; i++)
        {
            if (linePositions[i] != linePositionsOld[i])
            {
                linesChanged = true;
            }
        }

        // When no point differs, the LineRenderer keeps its current vertices.
        if (linesChanged)
        {
            Vector3[] finalPoints = LineSmoother.SmoothLine(linePositions, lineSegmentSize);
            line.SetVertexCount(finalPoints.Length);
            line.SetPositions(finalPoints);
        }
    }
}
