/*
 * Pushes the rigidbody each frame along a heading that starts at a random yaw.
 */
using UnityEngine;

public class Runner : MonoBehaviour {

    new Rigidbody rigidbody;
    Vector3 runDirection;

    void Start () {
        rigidbody = GetComponent<Rigidbody>();
        runDirection = Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f) * Vector3.forward;
    }

    void Update () {
        // The yaw step is noise times 30 degrees per second times frame time, so the turn rate
        // does not depend on frame rate.
        runDirection = Quaternion.Euler(0f, Mathf.PerlinNoise(0f, Time.time) * 30 * Time.deltaTime, 0f) * runDirection;
        rigidbody.AddForce(runDirection * 5f);
    }

}
