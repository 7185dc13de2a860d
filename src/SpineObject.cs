/*
 * Plays a Spine animation once per room object in place of its sprites. Start skips straight to
 * Remove if the parent object has already shown its first animation; otherwise it marks it seen,
 * optionally shows the object's Default child, hides the sibling sprites and listens for the
 * animation to finish. Any end, complete, interrupt or dispose event calls Remove, which restores
 * the sprites, frees the texture and destroys this object.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class SpineObject : MonoBehaviour {
    SkeletonAnimation sa;
    private MeshRenderer meshRenderer;
    public bool hideDefault = true;
    public bool hideOriginal = true;
    SpriteRenderer[] sprites;
    bool removing;

    void Start() {
        sa = GetComponent<SkeletonAnimation>();
        meshRenderer = GetComponent<MeshRenderer>();
        // Gathers every sprite under the parent, this object's siblings included, so they can be
        // hidden while the animation plays.
        sprites = transform.parent.GetComponentsInChildren<SpriteRenderer>();

        HouseRoomObjectRelative hror = GetComponentInParent<HouseRoomObjectRelative>();
        if(hror != null) {
            if(hror.HouseRoomObjectParent.seenFirstAnimation) {
                // Remove runs before bindDelegates here; unsubscribing handlers that were never
                // added is a no-op in C#.
                Remove();
                return;
            }

            hror.HouseRoomObjectParent.seenFirstAnimation = true;
        }

        if (!hideDefault) {
            if(hror == null) {
                Debug.LogError("Warning; showing default variant requires prefab to have HouseRoomObjectRelative Component");
            } else {
                hror.HouseRoomObjectParent.transform.Find("Default").gameObject.SetActive(true);

            }
        }

        HideSprites();
        bindDelegates();
    }

    void bindDelegates() {
        sa.AnimationState.End += AnimationState_End;
        sa.AnimationState.Complete += AnimationState_Complete;
        sa.AnimationState.Interrupt += AnimationState_Interrupt;
        sa.AnimationState.Dispose += AnimationState_Dispose;
    }

    void unbindDelegates() {
        sa.AnimationState.End -= AnimationState_End;
        sa.AnimationState.Complete -= AnimationState_Complete;
        sa.AnimationState.Interrupt -= AnimationState_Interrupt;
        sa.AnimationState.Dispose -= AnimationState_Dispose;
    }

    private void AnimationState_Dispose(TrackEntry trackEntry) {
        Remove();
    }
    private void AnimationState_Interrupt(TrackEntry trackEntry) {
        Remove();
    }
    private void AnimationState_Complete(TrackEntry trackEntry) {
        Remove();
    }
    private void AnimationState_End(TrackEntry trackEntry) {
        Remove();
    }
    public void Remove() {
        // Several of the four events can fire for one animation, so the flag makes the teardown
        // run once.
        if (removing) {
            return;
        }

        removing = true;
        unbindDelegates();

        HouseRoomObjectRelative hror = GetComponentInParent<HouseRoomObjectRelative>();
        if (hror != null) {
            hror.HouseRoomObjectParent.seenFirstAnimation = true;
        }
        if (!hideDefault && hror != null) {
            hror.HouseRoomObjectParent.transform.Find("Default").gameObject.SetActive(false);
        }
        ShowSprites();
        // A static flag, so this clears it for every variant.
        HouseRoomObjectVariant.playFirstAnimation = false;

        var texture = meshRenderer.material.mainTexture;
        // Frees the animation's texture from memory along with the object.
        Resources.UnloadAsset(texture);
        Object.Destroy(gameObject);
    }

    public void ShowSprites() {
        if (!hideOriginal) {
            return;
        }
        foreach (SpriteRenderer sr in sprites) {
            sr.enabled = true;
        }
    }

    public void HideSprites() {
        if (!hideOriginal) {
            return;
        }
        foreach (SpriteRenderer sr in sprites) {
            sr.enabled = false;
        }
    }
}
