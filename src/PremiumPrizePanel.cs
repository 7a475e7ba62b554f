/*
 * Each time the panel is enabled, it disables both premium prize buttons and shows their disabled
 * overlays, so neither button can be pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PremiumPrizePanel : MonoBehaviour
{

    [SerializeField] Button blueButton;
    [SerializeField] GameObject blueDisabled;

    [SerializeField] Button purpleButton;
    [SerializeField] GameObject purpleDisabled;

    void OnEnable()
    {
        blueButton.enabled = false;
        blueDisabled.SetActive(true);
        purpleButton.enabled = false;
        purpleDisabled.SetActive(true);
    }
}
