// Stand-in for the side-menu asset's ExtendedButton (DanielLochner.Assets): holds the object its
// press scales, the one member the game sets.
using UnityEngine;

namespace DanielLochner.Assets
{
    public class ExtendedButton : MonoBehaviour
    {
        public GameObject objectToScale;
    }
}
