// Stand-in for the IsoTools asset (IsoTools: IsoWorld, IsoObject; IsoTools.Physics: IsoCollider,
// IsoBoxCollider, IsoPhysics, IsoRaycastHit), not the asset: an IsoObject's iso position sets its
// transform by a plain isometric projection (tile 1 x 0.5):
//   screen x = (x - y) * 0.5,  screen y = (x + y) * 0.25 + z * 0.5
// and iso raycasts go along the view direction (1, 1, -1) through iso boxes centred on their objects.
using System.Collections.Generic;
using UnityEngine;

namespace IsoTools
{
    public class IsoWorld : MonoBehaviour
    {
        public const float TileWidth = 1f, TileHeight = 0.5f;
        /// <summary>The direction a view ray takes through iso space: every point on it projects to the same screen point.</summary>
        public static readonly Vector3 ViewDirection = new Vector3(1f, 1f, -1f);

        /// <summary>The first IsoWorld in the scene (IsoTools has one world).</summary>
        public static IsoWorld GetWorld(int index) { return FindObjectOfType<IsoWorld>(); }

        public static Vector3 Project(Vector3 iso)
        {
            return new Vector3((iso.x - iso.y) * TileWidth * 0.5f, (iso.x + iso.y) * TileHeight * 0.5f + iso.z * TileHeight, 0f);
        }

        /// <summary>The iso point at height isoZ that projects to the world point's x and y.</summary>
        public static Vector3 Unproject(Vector3 world, float isoZ)
        {
            float a = 2f * world.x / TileWidth;                         // x - y
            float b = 2f * (world.y - isoZ * TileHeight) / TileHeight;  // x + y
            return new Vector3((a + b) * 0.5f, (b - a) * 0.5f, isoZ);
        }

        /// <summary>Puts every iso object's transform where its iso position projects.</summary>
        public void Reload()
        {
            foreach (var o in FindObjectsOfType<IsoObject>()) o.position = o.position;
        }

        /// <summary>The mouse position as an iso point at height 0.</summary>
        public Vector3 MouseIsoPosition()
        {
            Vector3 mouse = Input.mousePosition;
            Camera cam = Camera.main;
            Vector3 world = cam != null ? cam.ScreenToWorldPoint(mouse) : mouse;
            return Unproject(world, 0f);
        }

        /// <summary>A ray from the viewer's side through the iso point along the view direction.</summary>
        public Ray RayFromIsoCameraToIsoPoint(Vector3 isoPoint)
        {
            return new Ray(isoPoint - ViewDirection.normalized * 1000f, ViewDirection);
        }
    }

    public class IsoObject : MonoBehaviour
    {
        [SerializeField] Vector3 isoPosition;
        [SerializeField] bool hasIso;
        [SerializeField] Vector2 placedAt;

        /// <summary>
        /// The iso position. Setting it moves transform.position (x, y) to its projection; when the
        /// transform was moved by other means since, the getter reads it back at the last iso height.
        /// </summary>
        public Vector3 position
        {
            get
            {
                Vector3 p = transform.position;
                if (!hasIso || p.x != placedAt.x || p.y != placedAt.y)
                {
                    isoPosition = IsoWorld.Unproject(p, hasIso ? isoPosition.z : 0f);
                    hasIso = true;
                    placedAt = new Vector2(p.x, p.y);
                }
                return isoPosition;
            }
            set
            {
                isoPosition = value;
                hasIso = true;
                Vector3 s = IsoWorld.Project(value);
                transform.position = new Vector3(s.x, s.y, transform.position.z);
                Vector3 p = transform.position;
                placedAt = new Vector2(p.x, p.y);
            }
        }
    }
}

namespace IsoTools.Physics
{
    public class IsoCollider : MonoBehaviour
    {
        /// <summary>The box in iso space: centred on the iso position of this object (or its nearest IsoObject parent) plus offset.</summary>
        public virtual Bounds bounds
        {
            get
            {
                var io = GetComponentInParent<IsoObject>();
                Vector3 at = io != null ? io.position : IsoWorld.Unproject(transform.position, 0f);
                return new Bounds(at + Offset, Size);
            }
        }
        protected virtual Vector3 Size { get { return Vector3.one; } }
        protected virtual Vector3 Offset { get { return Vector3.zero; } }
    }

    public class IsoBoxCollider : IsoCollider
    {
        public Vector3 size = Vector3.one;
        public Vector3 offset = Vector3.zero;
        protected override Vector3 Size { get { return size; } }
        protected override Vector3 Offset { get { return offset; } }
    }

    public struct IsoRaycastHit
    {
        public IsoCollider collider;
        public Vector3 point;
        public float distance;
    }

    public static class IsoPhysics
    {
        /// <summary>The nearest enabled collider on an active object, in the layer mask, whose iso box the ray enters within maxDistance.</summary>
        public static bool Raycast(Ray ray, out IsoRaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default(IsoRaycastHit);
            float best = float.PositiveInfinity;
            foreach (var c in Object.FindObjectsOfType<IsoCollider>())
            {
                if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
                if (Enter(ray, c.bounds, out float t) && t <= maxDistance && t < best)
                {
                    best = t;
                    hitInfo = new IsoRaycastHit { collider = c, point = ray.GetPoint(t), distance = t };
                }
            }
            return hitInfo.collider != null;
        }

        static bool Enter(Ray ray, Bounds b, out float t)
        {
            float near = 0f, far = float.PositiveInfinity;
            Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-7f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) { t = 0f; return false; }
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > near) near = t1;
                if (t2 < far) far = t2;
                if (near > far) { t = 0f; return false; }
            }
            t = near;
            return true;
        }
    }
}
