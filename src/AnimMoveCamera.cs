/*
 * On enable, slides ProgressHandler's position object left to minus half the camera's visible
 * world width, waits 7 seconds, then slides it back to its starting x.
 */
using System.Collections;
using UnityEngine;

public class AnimMoveCamera : MonoBehaviour
{
    [HideInInspector] public GameObject cameraPos;

    private void OnEnable()
    {
        StartCoroutine(MoveCam());
    }

    private IEnumerator MoveCam()
    {
        cameraPos = ProgressHandler.Instance.position.gameObject;
        Camera cam = CameraHandler.Instance.GameCamera;
        float worldScreenHeight = cam.orthographicSize * 2;
        // Width = visible height × viewport aspect; orthographicSize 5 at 1920x1080 full rect
        // gives 10 / 1080 × 1920 ≈ 17.78, so x ≈ -8.89.
        float worldScreenWidth = worldScreenHeight / (Screen.height * cam.rect.height) * (Screen.width * cam.rect.width);
        float originX = cameraPos.transform.position.x;
        LeanTween.moveX(cameraPos, -(worldScreenWidth / 2), 0.8f).setEaseInCubic();
        yield return Yielders.Get(7);
        LeanTween.moveX(cameraPos, originX, 0.8f).setEaseInCubic();
    }
}
