// Stand-in for ProBuilder 2.x (ProBuilder2.Common: pb_Object, pb_Face, pb_ShapeGenerator,
// pb_Constant, Axis), not the asset: a pb_Object holds its vertices and quad faces, and each face
// its material and colour; ToMesh, Refresh and RefreshColors build no mesh (nothing is drawn).
using UnityEngine;

namespace ProBuilder2.Common
{
    public enum Axis { Right, Left, Up, Down, Forward, Backward }

    public class pb_Face
    {
        public int[] distinctIndices;
        public Material material;
        public Color color = Color.white;
    }

    public class pb_Object : MonoBehaviour
    {
        public pb_Face[] faces = new pb_Face[0];
        public Vector3[] vertices = new Vector3[0];

        public void SetFaceMaterial(pb_Face[] quads, Material material) { foreach (var f in quads) f.material = material; }
        public void SetFaceColor(pb_Face face, Color color) { face.color = color; }
        public void ToMesh() { }
        public void Refresh() { }
        public void RefreshColors() { }
    }

    public static class pb_Constant
    {
        static Material defaultMaterial;
        public static Material DefaultMaterial { get { return defaultMaterial ?? (defaultMaterial = new Material(Shader.Find("ProBuilder/Default"))); } }
    }

    public static class pb_ShapeGenerator
    {
        /// <summary>
        /// A new GameObject with a pb_Object: a width x height plane centred on its origin, facing the
        /// axis, cut into (widthCuts + 1) x (heightCuts + 1) quads of 4 vertices each.
        /// </summary>
        public static pb_Object PlaneGenerator(float width, float height, int widthCuts, int heightCuts, Axis axis, bool smooth)
        {
            int cols = Mathf.Max(0, widthCuts) + 1, rows = Mathf.Max(0, heightCuts) + 1;
            float cw = width / cols, ch = height / rows;
            var verts = new Vector3[cols * rows * 4];
            var faces = new pb_Face[cols * rows];
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++)
                {
                    int f = r * cols + c, v = f * 4;
                    float x0 = -width / 2f + c * cw, y0 = -height / 2f + r * ch;
                    verts[v] = Orient(x0, y0, axis);
                    verts[v + 1] = Orient(x0 + cw, y0, axis);
                    verts[v + 2] = Orient(x0, y0 + ch, axis);
                    verts[v + 3] = Orient(x0 + cw, y0 + ch, axis);
                    faces[f] = new pb_Face { distinctIndices = new[] { v, v + 1, v + 2, v + 3 } };
                }
            var pb = new GameObject("Plane").AddComponent<pb_Object>();
            pb.vertices = verts;
            pb.faces = faces;
            return pb;
        }

        static Vector3 Orient(float a, float b, Axis axis)
        {
            switch (axis)
            {
                case Axis.Up: case Axis.Down: return new Vector3(a, 0f, b);
                case Axis.Right: case Axis.Left: return new Vector3(0f, b, a);
                default: return new Vector3(a, b, 0f);
            }
        }
    }
}
