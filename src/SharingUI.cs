/*
 * Hides this object on enable whenever server settings disallow sharing.
 */
using UnityEngine;

public class SharingUI : MonoBehaviour
{
    private void OnEnable()
    {
        if (!ServerSideSettings.CurrentSettings().AllowSharing())
        {
            gameObject.SetActive(false);
        }
    }

}
