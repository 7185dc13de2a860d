/*
 * Moves a spawned flyer that first loops around a random point low in the camera view, then steers
 * toward an assigned target. birdRoutine scales it in and switches FixedUpdate from FlyAround to
 * GoToTarget after its first wait. Later it doubles the turn rate, and at the end it invokes
 * destroyedCallback and destroys the object unless GoToTarget has already done so on arrival.
 * Update rolls the visual rotator in proportion to the body's angular velocity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RocketsBird : MonoBehaviour
{
    public Camera worldCamera;
    public Transform rotator;
    [HideInInspector]
    public Transform target;
    [HideInInspector]
    private Vector3 targetPosition;

    private Rigidbody2D rb;
    private bool flyToTarget = false;

    public float rotateSpeed = 200f;
    public float speed = 5f;
    public float tiltAmount = 30f;
    public float minTurn = 0.1f;

    private bool isDestroying = false;

    public Action destroyedCallback;

    private float randomX = 0.001f;
    // Use this for initialization
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();

        // randomX is the x of the loop point: a value from -3 to 3, plus 0.001.
        randomX = UnityEngine.Random.Range(-3f, 3f);
        randomX += 0.001f;
        StartCoroutine(birdRoutine());
    }

    IEnumerator birdRoutine()
    {
        LeanTween.scale(gameObject, new Vector3(1, 1, 0.001f), 0.25f).setEase(LeanTweenType.easeOutBack);
        yield return Yielders.Get(2f);
        flyToTarget = true;

        yield return Yielders.Get(5f);

        // The doubled turn rate tightens the steering in GoToTarget for the remaining time.
        rotateSpeed *= 2;

        yield return Yielders.Get(3f);

        // Destroying the GameObject stops this coroutine, so an earlier arrival in GoToTarget
        // prevents a second callback.
        if (destroyedCallback != null)
        {
            destroyedCallback();
        }
        isDestroying = true;
        Destroy(gameObject);

    }

    void Update()
    {
        if (isDestroying)
        {
            return;
        }

        // Use the amount of change our angularvelocity creates to calulate the z-axis tilt amout.
        float zTilt = rb.angularVelocity / 360;
        // Set the roll tilt calulated above.
        float roll = tiltAmount * zTilt;

        // For example, an angular velocity of 180°/s gives zTilt 0.5 and a 15° roll at tiltAmount
        // 30; Slerp by 10·deltaTime eases the rotator toward it.
        Vector3 degreeRotation = rotator.localRotation.eulerAngles;
        degreeRotation.y = roll;
        rotator.localRotation = Quaternion.Slerp(rotator.localRotation, Quaternion.Euler(degreeRotation), 10.0f * Time.deltaTime);
    }

    private void FixedUpdate()
    {
        if (isDestroying)
        {
            return;
        }
        if (!flyToTarget)
        {
            FlyAround();
        }
        else
        {
            GoToTarget();
        }
        Vector3 tempPos = transform.localPosition;
        tempPos.z = -1;
        transform.localPosition = tempPos;

    }

    void FlyAround()
    {
        // Recomputed every physics step from the camera, so the loop point is (randomX,
        // -bounds.y/2).
        Vector3 bounds = worldCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, -10.0f));

        targetPosition = new Vector2(randomX, -bounds.y / 2.0f);

        Vector2 point2Target = (Vector2)targetPosition - rb.position;

        point2Target.Normalize();

        float value = Vector3.Cross(point2Target, transform.up).z;

        // Prevents Bouncy Rotation when the ship gets to the target point
        if (value < minTurn && value > -minTurn)
        {
            if (value < 0)
            {
                value = -minTurn;
            }
            else
            {
                value = minTurn;
            }

        }

        // Steering sets only the turn rate, and velocity always follows the heading, so the bird
        // loops around the point instead of stopping on it.
        rb.angularVelocity = -value * rotateSpeed;

        rb.velocity = transform.up * speed;


    }

    void GoToTarget()
    {
        Vector2 point2Target = (Vector2)target.position - (Vector2)transform.position;
        point2Target.Normalize();
        float value = Vector3.Cross(point2Target, transform.up).z;
        // Prevents Bouncy Rotation when the ship gets to the target point
        if (value < minTurn && value > -minTurn)
        {
            if (value < 0)
            {
                value = -minTurn;
            }
            else
            {
                value = minTurn;
            }
        }
        rb.angularVelocity = -value * rotateSpeed;

        // Homing also steers rather than aiming velocity at the target, so the path curves in
        // toward it.
        rb.velocity = transform.up * speed;

        // distanceMove is 0.8 of the xy distance to the target. At 10 units it is 8, giving a
        // scale of 1.6, clamped to 1. Full size holds down to 6.25 units, and the scale bottoms
        // out at 0.3 below 1.875 units.
        Vector3 pos = Vector3.Lerp(transform.position, target.position, 0.8f);

        float distanceMove = Vector3.Distance((Vector2)transform.position, (Vector2)pos);
        float progress = distanceMove / 5.0f;
        float scale = Mathf.Clamp(progress, 0.3f, 1.0f);
        transform.localScale = new Vector3(scale, scale, 0.001f);

        // distanceMove under 0.2 means the bird is within 0.25 units of the target in xy.
        if (distanceMove < 0.2f)
        {
            if (destroyedCallback != null)
            {
                destroyedCallback();
            }
            isDestroying = true;
            Destroy(gameObject);
        }
    }
}
