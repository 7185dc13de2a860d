/*
 * Animates a spawned object that wobbles while circling near the world origin, then homes in on an
 * assigned target until it arrives or its timer runs out. Start picks a random position and wobble
 * phase and launches bombRoutine. bombRoutine scales the object in, records its distance to
 * target, and sets flyToTarget, which switches FixedUpdate from FlyAround to GoToTarget. Arrival
 * in GoToTarget and the end of bombRoutine both invoke destroyedCallback and destroy the object,
 * and isDestroying stops Update and FixedUpdate from touching it afterwards. target must be
 * assigned before the coroutine's first wait ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BombFlower : MonoBehaviour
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

    public Vector3 startPos = new Vector3();
    public Action destroyedCallback;
    float distance;

    private int direction = 1;

    private float extraTime;
    // Use this for initialization
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();

        // The screen corner converted to world space; its x and y act as half-extents for the
        // random spawn range below.
        Vector3 bounds = worldCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, -10.0f));

        startPos.x = UnityEngine.Random.Range(-bounds.x, bounds.x);
        // Spawn y is drawn from -bounds.y/2 up to 0.01, so with bounds.y 5 it falls between -2.5
        // and 0.01.
        startPos.y = UnityEngine.Random.Range(-bounds.y / 2.0f, 0.01f);


        transform.position = startPos;

        // This is the integer overload, so extraTime is a whole number from 0 to 9 that offsets
        // each object's wobble phase.
        extraTime = UnityEngine.Random.Range(0, 10);

        if (UnityEngine.Random.Range(0.0f, 1.0f) > 0.5)
        {
            direction = -1;
        }

        StartCoroutine(bombRoutine());
    }

    IEnumerator bombRoutine()
    {
        LeanTween.scale(gameObject, new Vector3(1, 1, 0.001f), 0.25f).setEase(LeanTweenType.easeOutBack);
        yield return Yielders.Get(0.25f);

        // This is the distance when homing begins; GoToTarget divides by it to shrink the object
        // as it closes in.
        distance = Vector3.Distance(
            transform.position,
            target.position);
        flyToTarget = true;

        yield return Yielders.Get(5f);


        rotateSpeed *= 2;

        yield return Yielders.Get(3f);

        // This timeout path runs only if GoToTarget hasn't destroyed the object first, because
        // destroying the GameObject stops this coroutine.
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
        float time = Time.time + extraTime;
        // direction -1 runs the wobble in mirrored phase. sin(time*2) repeats every π seconds, so
        // at time π/4 both the x and y tilts reach 35°, while z keeps spinning at 90° per second.
        time *= direction;
        Vector3 degreeRotation = rotator.localRotation.eulerAngles;
        degreeRotation.z += 90f * Time.deltaTime;
        degreeRotation.x = 35.0f * Mathf.Sin(time * 2.0f);
        degreeRotation.y = 35.0f * Mathf.Sin(time * 2.0f);

        rotator.localRotation = Quaternion.Euler(degreeRotation);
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
        // After every physics step the object is put back at local z -1, whatever the step did.
        Vector3 tempPos = transform.localPosition;
        tempPos.z = -1;
        transform.localPosition = tempPos;

    }

    void FlyAround()
    {
        targetPosition = new Vector2(0.01f, 0.001f);

        Vector2 point2Target = (Vector2)targetPosition - rb.position;

        point2Target.Normalize();

        // The z of this cross product is the signed sine of the angle between the direction to the
        // point and the heading, and its sign picks the turn direction.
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

        // For example, a value of 0.05 is raised to minTurn 0.1, giving -20°/s at rotateSpeed 200;
        // an exact 0 becomes +minTurn.
        rb.angularVelocity = -value * rotateSpeed;

        // Moving forward along the heading while always turning makes the object circle around the
        // point near the origin.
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
        rb.velocity = point2Target * speed;

        float distanceMove = Vector3.Distance((Vector2)transform.position, (Vector2)target.position);
        // For example, with a starting distance of 10 and 4 left, the scale is 0.5; with 1 left it
        // is 0.2, clamped to 0.3. Because of the +1, the object stays full size for its first unit
        // of travel.
        float progress = (distanceMove + 1.0f) / distance;
        float scale = Mathf.Clamp(progress, 0.3f, 1.0f);
        transform.localScale = new Vector3(scale, scale, 0.001f);

        // Arrival within 0.2 units in xy ends the flight through the same callback-and-destroy
        // steps as the timeout.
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
