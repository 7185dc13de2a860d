// Stand-in for the PolyNav asset's navigation map (PolyNav2D), not the asset: there is no
// navigation mesh here; the map registers itself as current and GenerateMap does nothing.
using UnityEngine;

namespace PolyNav
{
    public class PolyNav2D : MonoBehaviour
    {
        public static PolyNav2D current { get; private set; }

        void Awake() { current = this; }
        void OnDestroy() { if (current == this) current = null; }

        public void GenerateMap() { GenerateMap(true); }
        public void GenerateMap(bool generateMaster) { }
    }
}
