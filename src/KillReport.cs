/*
 * Fills a kill-feed row; kill types up to DASH_DEATH in enum order show "AI" instead of the given
 * victim name.
 */
using UnityEngine;


using UnityEngine.UI;

public class KillReport : MonoBehaviour {
    [SerializeField]
    private Text killerName, killeeName;
    [SerializeField]
    private Image killIcon;

    public void SetContents(string killerName, string killeeName, KillType killType) {
        this.killerName.text = killerName;
        if (killType <= KillType.DASH_DEATH) {
            this.killeeName.text = "AI";
        }
        else {
            this.killeeName.text = killeeName;
        }
    }
}
