/*
 * Turns a polyline into a denser one that follows a smooth curve through the original points. Each
 * axis becomes an AnimationCurve keyed by point index, and extra points are sampled between
 * neighbours in proportion to the distance between them.
 */
using UnityEngine;
using System.Collections.Generic;


public class LineSmoother : MonoBehaviour
{

    static public Vector3[] SmoothLine(Vector3[] inputPoints, float segmentSize)
    {

        //create samples 
        AnimationCurve curveX = new AnimationCurve();
        AnimationCurve curveY = new AnimationCurve();
        AnimationCurve curveZ = new AnimationCurve();

        //set line values
        Keyframe[] keysX = new Keyframe[inputPoints.Length];
        Keyframe[] keysY = new Keyframe[inputPoints.Length];
        Keyframe[] keysZ = new Keyframe[inputPoints.Length];

        // Time is the point's index, so the curve passes through point i at time i.
        for (int i = 0; i < inputPoints.Length; i++)
        {
            keysX[i] = new Keyframe(i, inputPoints[i].x);
            keysY[i] = new Keyframe(i, inputPoints[i].y);
            keysZ[i] = new Keyframe(i, inputPoints[i].z);
        }

        curveX.keys = keysX;
        curveY.keys = keysY;
        curveZ.keys = keysZ;

        //set the curves tangent mode
        for (int i = 0; i < inputPoints.Length; i++)
        {
            // Smoothing the tangents of each key lets the curve pass through the points without
            // corners.
            curveX.SmoothTangents(i, 0);
            curveY.SmoothTangents(i, 0);
            curveZ.SmoothTangents(i, 0);
        }

        List<Vector3> finalPoints = new List<Vector3>();
        for (int i = 0; i < inputPoints.Length; i++)
        {
            // The original points are kept exactly, and samples are only added between them.
            finalPoints.Add(inputPoints[i]);
            if (i + 1 < inputPoints.Length)
            {
                float distance = Vector3.Distance(inputPoints[i], inputPoints[i + 1]);
                // j is the whole number of segment-size steps between the two points, and j - 1
                // points are added; a distance of 0.5 with size 0.15 gives j = 3, so points go in
                // at times i + 1/3 and i + 2/3, and a j of 0 or 1 adds none.
                for (int j = (int)(distance / segmentSize), count = 1; count < j; count++)
                {
                    Vector3 newPoint = new Vector3();
                    //calculate the new points
                    float interpol = (float)count / (float)j + i;

                    newPoint.x = curveX.Evaluate(interpol);
                    newPoint.y = curveY.Evaluate(interpol);
                    newPoint.z = curveZ.Evaluate(interpol);
                    finalPoints.Add(newPoint);
                }
            }
        }

        return finalPoints.ToArray();
    }
}
