/*
 * Each frame, cycles the color of every Text and Image on this object between two colors along a
 * sine wave.
 */
using UnityEngine;
using UnityEngine.UI;

public class SinColor : MonoBehaviour
{

    [SerializeField] Color colorA;
    [SerializeField] Color colorB;
    [SerializeField] float speed;

    void Update() {
        foreach (Text t in GetComponents<Text>()) {
            // (sin + 1) / 2 maps -1..1 to 0..1, so the color swings fully between colorA and
            // colorB; with speed = π one full cycle takes two seconds.
            t.color = Color.Lerp(colorA, colorB, (Mathf.Sin(speed * Time.time) + 1.0f) / 2.0f);
        }
        foreach (Image img in GetComponents<Image>()) {
            img.color = Color.Lerp(colorA, colorB, (Mathf.Sin(speed * Time.time) + 1.0f) / 2.0f);
        }
    }

    public void ChangeColors(Color a, Color b) {
        colorA = a;
        colorB = b;
    }
}
