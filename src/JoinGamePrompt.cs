/*
 * Drives one on-screen join offer. Prompt styles the text and button for one of three kinds (a
 * stranger's room, a friend's lobby invite or a friend's room), starts the "NewGame" animation and
 * arms a 7 s timeout. Clear and End return control to the parent controller through DonePrompting,
 * and Join acts on the stored offer.
 */
using UnityEngine;
using UnityEngine.UI;

public class JoinGamePrompt : MonoBehaviour {
    [SerializeField]
    private MenuMatchOverMP deathMenu;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private Text playerName;
    [SerializeField]
    private Text messageText;
    /// <summary>
    /// Each set is text, button and outline colour, written as 0–255 components divided by 255.
    /// </summary>
    private static Color textColor = new Color(167f / 255f, 120f / 255f, 120f / 255f), buttonColor = new Color(255f / 255f, 198f / 255f, 49f / 255f), outlineColor = new Color(108f / 255f, 0f, 0f);
    private static Color textColor_friend = new Color(120f / 255f, 167f / 255f, 155f / 255f), buttonColor_friend = new Color(39f / 255f, 203f / 255f, 121f / 255f), outlineColor_friend = new Color(0f, 108f / 255f, 81f / 255f);
    private static Color textColor_invite = new Color(167f / 255f, 163f / 255f, 120f / 255f), buttonColor_invite = new Color(255f / 255f, 224f / 255f, 49f / 255f), outlineColor_invite = new Color(108f / 255f, 91f / 255f, 0f);
    [SerializeField]
    private GameObject[] hideObjs;
    [SerializeField]
    private Image buttonImage;
    [SerializeField]
    private Image iconImage;
    private JoinGamePromptController.PromptInfo promptInfo;
    /// <summary>
    /// Infinity means no timeout is armed, because Update's Time.time comparison can never pass.
    /// </summary>
    private float timeout = Mathf.Infinity;

	// Use this for initialization
	void Start () {
	
	}
	
	public void Prompt(JoinGamePromptController.PromptInfo info) {
        promptInfo = info;
        if (!info.friend) {
            messageText.text = Localizer.String("gr_162");
            messageText.color = textColor;
            messageText.GetComponent<Outline>().effectColor = outlineColor;
            buttonImage.color = buttonColor;

            // The creator's name is read from the room's "creator" custom property.
            playerName.text = (string) info.roomInfo.CustomProperties["creator"];
        } else {
            if(!string.IsNullOrEmpty(info.lobbyId)) {
                messageText.text = Localizer.String("gr_287");
                messageText.color = textColor_invite;
                messageText.GetComponent<Outline>().effectColor = outlineColor_invite;
                buttonImage.color = buttonColor_invite;        
            }
            else {
                // The created flag selects between two messages for a friend's room.
                if (info.created) messageText.text = Localizer.String("gr_162");
                else messageText.text = Localizer.String("gr_263");
				
	            messageText.color = textColor_friend;
	            messageText.GetComponent<Outline>().effectColor = outlineColor_friend;
				buttonImage.color = buttonColor_friend;
                
            }
            playerName.text = info.friendDisplayName;
        }
        animator.SetTrigger("NewGame");

        // A prompt shown at Time.time 30 times out at 37.
        timeout = Time.time + 7f;
    }

    /// <summary>
    /// Acts only when the stored offer's room name matches; other offers are left alone.
    /// </summary>
    public void Clear(string roomName) {
        if (promptInfo != null && promptInfo.roomInfo != null && string.Equals(promptInfo.roomInfo.Name, roomName)) {
            Clear();
        }
    }

    /// <summary>
    /// Unlike End, this also plays the quick-clear animation, and both free the controller to show
    /// its next prompt.
    /// </summary>
    public void Clear() {
        animator.SetTrigger("QuickClear");
        timeout = Mathf.Infinity;
        GetComponentInParent<JoinGamePromptController>().DonePrompting();
    }

    public void End() {
        timeout = Mathf.Infinity;
        GetComponentInParent<JoinGamePromptController>().DonePrompting();
    }

	// Update is called once per frame
	void Update () {
        // The slide-off is triggered only if the card is still sliding on, but the timeout is
        // disarmed either way, so this runs once per prompt.
        if (Time.time >= timeout) {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("SideMessage_SlideOn") || animator.GetCurrentAnimatorStateInfo(0).IsName("BottomMessage_SlideOn")) {
                animator.SetTrigger("Reset");
            }
            timeout = Mathf.Infinity;
        }
	}

    /// <summary>
    /// Unlike Clear, this neither disarms the timeout nor notifies the controller.
    /// </summary>
    public void Dismiss() {
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("SideMessage_SlideOn") || animator.GetCurrentAnimatorStateInfo(0).IsName("BottomMessage_SlideOn")) {
            animator.SetTrigger("Reset");
        }
    }

    /// <summary>
    /// Clears first, then routes: to the death menu's PlayAgain, to a lobby join when a lobby id is
    /// set, or to a room join by name.
    /// </summary>
    public void Join() {
        Clear();
        foreach (GameObject go in hideObjs) {
            go.SetActive(false);
        }
        if (deathMenu != null) {
            deathMenu.PlayAgain(promptInfo != null && promptInfo.roomInfo != null ? promptInfo.roomInfo.name : null, promptInfo.friend);
        } else {
            if(!string.IsNullOrEmpty(promptInfo.lobbyId)) {
                LobbyManager.Instance().TryGameLobby(promptInfo.lobbyId, true, GameType.COUNT);
            }
            else {
                SoundManager.PlaySound2D(GameSound.Menu_TitleSound);
                NetworkManagerTorrinex.Instance().JoinGame(promptInfo != null && promptInfo.roomInfo != null ? promptInfo.roomInfo.name : string.Empty, false, promptInfo.friend);
            }
        }
    }
}
