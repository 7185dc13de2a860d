/*
 * Makes a shadow follow the character each frame by copying its iso position plus a fixed offset.
 */
using UnityEngine;

public class WorldEmmaShadow : MonoBehaviour
{
    public WorldEmma emma;
    IsoTools.IsoObject io;
    public Vector3 offset = new Vector3(-0.036767f, -0.2642288f, 0);

    public void Start()
    {
        io = GetComponent<IsoTools.IsoObject>();
    }

    void Update()
    {
        io.position = emma.isoObject.position + offset;
    }
}
