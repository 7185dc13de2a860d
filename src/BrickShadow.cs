/*
 * Each frame pins this object's world Y to shadowHeight, keeping its X and Z.
 */
using UnityEngine;

public class BrickShadow : MonoBehaviour
{

    public float shadowHeight = 1;

    void Update()
    {
        Vector3 gm = this.transform.position;
        gm.y = shadowHeight;
        this.transform.position = gm;
    }

}
