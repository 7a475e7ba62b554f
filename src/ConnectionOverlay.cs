/*
 * Holds the overlay's panels. Awake keeps the newest instance for the static Instance(), and
 * HideAll turns off each panel in the serialized array.
 */
using UnityEngine;

/// <summary>
/// The connecting / loading overlay.
/// </summary>
public class ConnectionOverlay : MonoBehaviour
{
    [SerializeField]
    private GameObject[] panels;

    private static ConnectionOverlay instance;

    private void Awake()
    {
        instance = this;
    }

    public static ConnectionOverlay Instance()
    {
        return instance;
    }

    public void HideAll()
    {
        foreach (GameObject panel in panels)
        {
            panel.SetActive(false);
        }
    }
}
