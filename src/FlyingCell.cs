/*
 * Bobs an object between its start position and a point newY higher, with FixedUpdate moving t
 * from 0 to 1 and back at speed per second; with speed 0.5 each leg takes two seconds. t can
 * overshoot 0 or 1 by one step before it turns, and Lerp clamps it.
 */
using UnityEngine;

public class FlyingCell : MonoBehaviour
{
    public float newY;
    public float speed = 1.0f;
    public bool randomSpeed;
    Vector3 firstpos;
    Vector3 secondpos;
    float t = 0.0f;
    bool goingBack;
    // Start is called before the first frame update
    void Start()
    {
        if (randomSpeed)
        {
            speed = Random.Range(0.2f, 1.0f);
        }
        firstpos = transform.position;
        secondpos = transform.position;
        secondpos.y = secondpos.y + newY;
    }

    void FixedUpdate()
    {
        if (!goingBack)
        {
            t = t + Time.fixedDeltaTime * speed;
            if (t >= 1)
            {
                goingBack = true;
            }
        }
        else
        {
            t = t - Time.fixedDeltaTime * speed;
            if (t <= 0)
            {
                goingBack = false;
            }
        }

        gameObject.transform.position = Vector3.Lerp(firstpos, secondpos, t);

    }
}
