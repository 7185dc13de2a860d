using UnityEngine;

/// <summary>
/// Currently holds no behaviour.
/// </summary>
public class AlbumShareButton : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }
}
