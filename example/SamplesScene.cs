// The "Samples" scene: the two sample components (HighlightNearestFace over a generated plane, and
// TestSpriteCull with the furniture sprite it unloads and reloads) with the cameras they use.
using UnityEngine;
using static Example.Placeholders;

namespace Example
{
    public static class SamplesScene
    {
        public static void Build()
        {
            var main = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            main.orthographic = true;
            new GameObject("HighlightNearestFace").AddComponent<HighlightNearestFace>();

            // The sprite the cull test loads through the prefab streaming, as the house's furniture is.
            var furniture = EnginePlayer.BuildAsset(() => new GameObject("l_sofa_2_0").AddComponent<SpriteRenderer>());
            furniture.sprite = Sprite.Create(new Texture2D(200, 100), new Rect(0, 0, 200, 100), new Vector2(0.5f, 0.5f));
            Resources.Register("l_sofa_2_0", furniture.gameObject);

            var cullCamera = new GameObject("CullCamera").AddComponent<Camera>();
            cullCamera.orthographic = true;
            cullCamera.orthographicSize = 5f;
            cullCamera.transform.position = new Vector3(0, 0, -10);
            var cull = new GameObject("TestSpriteCull").AddComponent<TestSpriteCull>();
            cull.camera = cullCamera;
            cull.spriteRenderer = Child("Sprite", cull.transform).AddComponent<SpriteRenderer>();
        }
    }
}
