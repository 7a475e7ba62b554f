/*
 * Base for menu screens: keeps each menu alive across scene loads, shows or hides its asset root,
 * keeps the screen awake while open, and on app focus or resume checks for a pending friend
 * invite, then switches to the start and matchmaking menus.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Menu : MonoBehaviour
{
    public MenuType menuType;

    // This is the parent of all the menu assets.
    public GameObject menuObj;

    private bool firstProcessDone;

    protected virtual void Awake()
    {
        // Make sure to enable DontDestroyOnLoad for all menus.
        DontDestroyOnLoad(gameObject);
    }

    public virtual void OpenMenu()
    {
        menuObj.SetActive(true);

        // The screen stays awake from the first opened menu on, since CloseMenu leaves the timeout
        // as it is.
        if(Screen.sleepTimeout != SleepTimeout.NeverSleep)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
    }

    public virtual void CloseMenu()
    {
        menuObj.SetActive(false);
    }

    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            StartCoroutine(ProcessDeepLink());
        }
    }

    protected virtual void OnApplicationPause(bool pauseStatus)
    {
        if(!pauseStatus)
        {
            StartCoroutine(ProcessDeepLink());
        }
    }

    protected IEnumerator ProcessDeepLink(bool first = false)
    {
        // Until one call passes first as true, calls from focus and resume end here; the flag is
        // kept per menu instance.
        if (!firstProcessDone)
        {
            if (first)
            {
                firstProcessDone = true;
            }
            else
            {
                yield break;
            }
        }

        yield return new WaitForSeconds(1.0f);

        // Only a menu still shown after the one-second wait handles the invite, so inactive menus
        // skip it.
        if (!menuObj.activeSelf)
        {
            yield break;
        }

        string friendId = null;
        string displayName = null;

        if (GameController.ParseFriendInvite(out friendId, out displayName))
        {
            NetworkManagerTorrinex.Instance().AddFriend(friendId, displayName);

            // MenuStart is already the start menu, so only other menus switch to it before
            // matchmaking opens.
            if (!(this is MenuStart))
                MenusManager.Instance().OpenMenu(MenuType.START);
            MenusManager.Instance().OpenMatchmakingMenu();
        }
    }
}
