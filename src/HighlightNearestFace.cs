/*
 * Moves this object along a Perlin-noise path above a generated ProBuilder plane and, every frame,
 * paints the plane face whose center is closest to it blue. Start builds the plane and places the
 * main camera over it. Update moves the object, restores the previous face to white, finds the
 * nearest face by a linear scan using FaceCenter, then recolors.
 */
using UnityEngine;
using ProBuilder2.Common;

public class HighlightNearestFace : MonoBehaviour
{
    private pb_Object target;
    /// <summary>
    /// Face painted blue on the last frame, kept so the next Update can turn it back to white
    /// before choosing a new one.
    /// </summary>
    pb_Face nearest;

    public float travel = 50f;
    public float speed = .2f;
    private void Start()
    {
        // Builds a travel-by-travel plane split into 25 by 25 sections, so it has many small faces
        // to pick from.
        target = ProBuilder2.Common.pb_ShapeGenerator.PlaneGenerator(travel, travel, 25, 25, Axis.Up, false);
        target.SetFaceMaterial(target.faces, pb_Constant.DefaultMaterial);
        target.transform.position = new Vector3(travel * .5f, 0f, travel * .5f);
        target.ToMesh();
        target.Refresh();

        Camera cam = Camera.main;
        cam.transform.position = new Vector3(25f, 40f, 0f);
        cam.transform.localRotation = Quaternion.Euler(new Vector3(65f, 0, 0));
    }
    private void Update()
    {
        float t = Time.time * speed;
        // Perlin noise mostly stays between 0 and 1, so x and z mostly fall between 0 and travel;
        // with t = 0.5 and speed 0.2, Time.time is 2.5.
        Vector3 sphere = new Vector3(Mathf.PerlinNoise(t, t)*travel, 2f, Mathf.PerlinNoise(t + 1, t + 1)*travel);
        transform.position = sphere;

        if (target == null)
        {
            Debug.LogWarning("Missing the ProBuilder Mesh target!");
            return;
        }

        // Face centers come from local vertex positions, so the object's world position is moved
        // into the plane's local space before comparing.
        Vector3 localPoint = target.transform.InverseTransformPoint(transform.position);

        // Restore the old highlight first; otherwise every face ever visited would stay blue.
        if (nearest != null)
            target.SetFaceColor(nearest, Color.white);

        int count = target.faces.Length;
        float bestd = float.PositiveInfinity;

        nearest = target.faces[0];

        for (int i = 0; i < count; i++)
        {
            // Each face's center is recomputed every frame, so the cost grows with the face count.
            float d = Vector3.Distance(localPoint, FaceCenter(target, target.faces[i]));

            if (d < bestd)
            {
                bestd = d;
                nearest = target.faces[i];
            }
        }

        target.SetFaceColor(nearest, Color.blue);
        // Color changes only appear on the mesh after this refresh.
        target.RefreshColors();
    }


    /**
     * Calculate center of a pb_Face by averaging position.
     */
    Vector3 FaceCenter(pb_Object pb, pb_Face face)
    {
        Vector3[] verts = pb.vertices;
        Vector3 avg = Vector3.zero;

        // Each vertex is counted once through distinctIndices, so shared corners do not pull the
        // average.
        foreach (int i in face.distinctIndices)
        {
            avg.x += verts[i].x;
            avg.y += verts[i].y;
            avg.z += verts[i].z;
        }

        float indicesLength = face.distinctIndices.Length;

        avg.x /= indicesLength;
        avg.y /= indicesLength;
        avg.z /= indicesLength;

        return avg;
    }
}
