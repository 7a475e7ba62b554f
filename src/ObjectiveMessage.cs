/*
 * Shows a text message and hides its own object about three seconds after each enable.
 * Deactivation stops the coroutine, so every enable restarts the countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ObjectiveMessage : MonoBehaviour
{
    [SerializeField]
    private Text text = null;

    public void SetText( string msg )
    {
        text.text = msg;
    }

    void OnEnable()
    {
        StartCoroutine( WaitThenDisable() );
    }

    IEnumerator WaitThenDisable()
    {
        yield return Util.WaitForSeconds( 3, 0.1f );

        gameObject.SetActive( false );
    }
}
