/*
 * Shows a message in a one-button window. Awake stores the newest instance for the static
 * Instance(), Open fills the text and shows the window, and Close hides it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A one-button message window.
/// </summary>
public class ConfirmationWindow : MonoBehaviour
{
    [SerializeField]
    private GameObject window;
    [SerializeField]
    private Text text;

    private static ConfirmationWindow instance;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Returns null until an Awake has run.
    /// </summary>
    public static ConfirmationWindow Instance()
    {
        return instance;
    }

    public void Open(string message)
    {
        text.text = message;
        window.SetActive(true);
    }

    // The window's OK button.
    public void Close()
    {
        window.SetActive(false);
    }
}
