/*
 * On enable, if server settings forbid team-based modes, clicks this button, so its option is
 * chosen.
 */
using UnityEngine;

public class SolosButton : MonoBehaviour
{
    void OnEnable()
    {
        if (!ServerSideSettings.CurrentSettings().allowTeamBasedModes)
        {
            GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }
    }
}
