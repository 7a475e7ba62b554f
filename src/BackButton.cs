using UnityEngine;

/// <summary>
/// What the device back key does on a screen: the back key (Escape on Android) reaches the
/// BackButton of the screen that is open.
/// </summary>
public class BackButton : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Press();
        }
    }

    public virtual void Press()
    {
    }
}
