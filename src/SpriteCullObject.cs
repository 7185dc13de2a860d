using UnityEngine;

/// <summary>
/// Marker component with no behaviour.
/// </summary>
public class SpriteCullObject : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
