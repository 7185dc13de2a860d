/*
 * Drives two sample scenes through the game host and checks their runtime effects. Exactly one
 * face of the ProBuilder plane must be blue, and it must be the face nearest the moving object.
 * The culling sample must drop its sprite when moved far away and restore it when moved back.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using ProBuilder2.Common;

namespace Tests
{
    public class SampleTests
    {
        [Fact]
        public void HighlightNearestFaceColoursOnlyTheFaceUnderTheMovingObject()
        {
            using (new Game("Samples"))
            {
                EnginePlayer.Run(3f);
                var plane = Object.FindObjectOfType<pb_Object>();
                var mover = Object.FindObjectOfType<HighlightNearestFace>().transform;
                var blue = plane.faces.Where(f => f.color.Equals(Color.blue)).ToList();
                Assert.Single(blue);
                // The mover's position is brought into the plane's local space because the vertex
                // positions used for the face centres are local too.
                Vector3 local = plane.transform.InverseTransformPoint(mover.position);
                // A face centre is the plain average of its distinct vertex positions, so a shared
                // vertex counts once.
                Vector3 Center(pb_Face f) => f.distinctIndices.Aggregate(Vector3.zero, (a, i) => a + plane.vertices[i]) / f.distinctIndices.Length;
                float nearest = plane.faces.Min(f => Vector3.Distance(local, Center(f)));
                // Distances are compared rather than faces, so a tie between equally near faces
                // still passes; the comparison uses three decimal places.
                Assert.Equal(nearest, Vector3.Distance(local, Center(blue[0])), 3);
            }
        }

        [Fact]
        public void TestSpriteCullUnloadsFarAndReloadsNear()
        {
            using (new Game("Samples"))
            {
                var cull = Object.FindObjectOfType<TestSpriteCull>();
                Assert.NotNull(cull.spriteRenderer.sprite);
                // Moving the sprite far off must unload it, and moving it back must load it again,
                // both through host commands.
                Example.Host.Command("move Sprite 0 0 100");
                Assert.Null(cull.spriteRenderer.sprite);
                Example.Host.Command("move Sprite 0 0 0");
                Assert.NotNull(cull.spriteRenderer.sprite);
            }
        }
    }
}
