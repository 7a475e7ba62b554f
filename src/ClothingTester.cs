/*
 * Drives a clothing test scene. Start pairs each head with the body at the same index and starts
 * the walk animation. Update spins the bodies, one coroutine rigs a random clothing item on every
 * body every 0.2 seconds, and another switches the heads between shooting and normal every second.
 * The body array needs at least as many entries as the head array.
 */
using UnityEngine;
using System.Collections;

public class ClothingTester : MonoBehaviour {
    [SerializeField]
    private Head[] heads;
    [SerializeField]
    private Body[] bodies;
    [SerializeField]
    private Clothing[] clothing;

    void Start () {
        for(int i = 0; i < heads.Length; i++) {
            this.bodies[i].SetHead(this.heads[i]);
            this.bodies[i].GetComponent<Animator>().SetTrigger("walk");
        }

        this.StartCoroutine(this.TestClothing());
        this.StartCoroutine(this.Chomp());
    }

    private void Update() {
        foreach(Body body in this.bodies) {
            // The angle comes from Time.time, so the bodies turn 20 degrees per second about the
            // vertical axis, set absolutely rather than added to the last rotation.
            body.transform.rotation = Quaternion.Euler(Vector3.up * Time.time * 20.0f);
        }
    }

    private IEnumerator TestClothing() {
        while(true) {
            yield return new WaitForSeconds(0.2f);

            // On each 0.2 second tick there is a 10% chance that all bodies are stripped first.
            if(Random.Range(0f, 1f) < 0.1f) {
                foreach(Body body in this.bodies) {
                    body.ClearClothing();
                }
            }

            // One index is picked per tick, so every body gets the same item, each as its own
            // instance.
            int clothingIndex = Random.Range(0, this.clothing.Length);

            foreach(Body body in this.bodies) {
                Clothing accessory = Instantiate(this.clothing[clothingIndex]);
                accessory.gameObject.SetActive(true);
                body.RigClothing(accessory, true, true);
            }
        }
    }

    private IEnumerator Chomp() {
        while(true) {
            // The heads spend one second in the shooting pose and one second in the normal pose, a
            // two-second cycle.
            yield return new WaitForSeconds(1);
            foreach(Head head in this.heads) {
                head.ShowShootingHead();
            }

            yield return new WaitForSeconds(1);
            foreach(Head head in this.heads) {
                head.ShowNormalHead();
            }
        }
    }
}
