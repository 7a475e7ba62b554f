/*
 * Dismiss hides this object; a UI event can call it.
 */
using UnityEngine;

public class SignInBG : MonoBehaviour
{
    public void Dismiss() {
        gameObject.SetActive(false);
    }
}
