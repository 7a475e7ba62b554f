using UnityEngine;

public class SpawnEffect : MonoBehaviour
{
    [SerializeField] float ttl;
    [SerializeField] Vector3 velocity;

    // Start is called before the first frame update
    void Start()
    {
        // Self-destructs after ttl seconds, counted from Start.
        Destroy(gameObject, ttl);
    }

    // Update is called once per frame
    void Update()
    {
        // Moves in world space at a constant velocity.
        transform.position += velocity * Time.deltaTime;
    }
}
