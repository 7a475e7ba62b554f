/*
 * Shows one player's name in a leave or join notice.
 */
using UnityEngine;

using UnityEngine.UI;

public class LeaveJoinReport : MonoBehaviour {
    [SerializeField]
    private Text playerName;

    public void SetContents(string name) {
        playerName.text = name;
    }
}
