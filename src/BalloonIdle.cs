using UnityEngine;

public class BalloonIdle : MonoBehaviour
{
    Vector3 startPosition;
    [Tooltip("idle movement force in meters")]
    float IdleForce = 2f;
    //perlin seed for y
    float ySeed;

    // Start is called before the first frame update
    void Start()
    {
        startPosition = transform.position;
        // A random seed keeps each balloon out of step with the others.
        ySeed = Random.value;
    }

    // Update is called once per frame
    void Update()
    {
        // Only y moves, up to IdleForce (2 m) above or below the start point.
        transform.position = new Vector3(startPosition.x, startPosition.y + Perlin(ySeed) * IdleForce, startPosition.z);
    }

    //simple 1D wrapper for perlin method for an animation
    float Perlin(float seed)
    {
        //return a value of -1 to 1
        return Mathf.PerlinNoise(seed, Time.time / 10) * 2 - 1;
    }
}
