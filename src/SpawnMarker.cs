/*
 * Tints a spawn marker's images with a player color and shows the player's name, keeping each
 * image's own alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpawnMarker : MonoBehaviour
{
    [SerializeField] Image mainImage;
    [SerializeField] Image darkImage;
    [SerializeField] Image triangleImage;
    [SerializeField] Text nameText;

    public void Colorize(Color color, string playerName) {
        mainImage.color = new Color(color.r, color.g, color.b, mainImage.color.a);
        // The dark image gets 60% of each channel, so red (1,0,0) becomes (0.6,0,0).
        darkImage.color = new Color(color.r * 0.6f, color.g * 0.6f, color.b * 0.6f, darkImage.color.a);
        // The triangle copies the main image's color, including its alpha.
        triangleImage.color = mainImage.color;
        nameText.text = playerName;
    }
}
