using UnityEngine;

public class HealEffect : MonoBehaviour {
    [SerializeField]
    float speed;

    
    // Update is called once per frame
    void Update () {
        // Bobs vertically between -0.5 and 0.5 local units; speed sets the frequency.
        this.transform.localPosition = new Vector3(this.transform.localPosition.x, Mathf.Sin(Time.time * speed) / 2f, this.transform.localPosition.z);
    }
}
