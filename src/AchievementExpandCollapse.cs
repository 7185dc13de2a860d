using UnityEngine;
using UnityEngine.UI;

public class AchievementExpandCollapse : MonoBehaviour
{
    public GameObject scrollView;
    public GameObject panelPosRelativeCheck;

    public bool open;
    public int index;

    public ScrollRect scrollRect;

    private Animator anim;

    // Use this for initialization
    void Start()
    {
        anim = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // Pushed every frame so the animator follows any change to open, whoever sets it.
        anim.SetBool("Open", open);
    }
}
