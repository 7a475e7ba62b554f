/*
 * Runs the app's menu flow. On start it logs and bumps an open count, then either shows an
 * agreement dialog or goes on to the tutorial panels or the start menu. Only the dialog's third
 * button stores the agreement flag. The other two buttons open pages, so the dialog returns when
 * the app next gains focus. OpenMenu shows one entry of the menus array and closes the rest.
 * CloseAllMenus resets the current menu to the COUNT sentinel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class MenusManager : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.Camera menuCamera;

    private static MenusManager instance;
    /// <summary>
    /// Every slot must hold a Menu, because OpenMenu and CloseAllMenus call into each entry.
    /// </summary>
    public Menu[] menus = new Menu[(int)MenuType.COUNT];
    /// <summary>
    /// COUNT means no menu is open, so the first OpenMenu call always goes ahead.
    /// </summary>
    private MenuType curMenu = MenuType.COUNT;
    private MenuType transitionMenuType = MenuType.CHARACTER;
    public GameObject menuLight;
    public static MenuType lastMenu = MenuType.COUNT;

    [SerializeField]
    private GameObject matchmakingPanelObj;

    private bool showingTOS = false;

    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        instance = this;
    }

    void Start()
    {
        //analytics: open application
        Dictionary<string, object> eventArgs = new Dictionary<string, object>
        {
            { "numOpens", PlayerPrefs.GetInt("numOpens", 0) }
        };
        AnalyticsManager.CustomEvent("OpenedApplication", eventArgs);
        // The event reports the count from before this launch. On the third launch it sends 2 and
        // then stores 3.
        PlayerPrefs.SetInt("numOpens", PlayerPrefs.GetInt("numOpens", 0) + 1);

        //show TOS
        if (!PlayerPrefs.HasKey("agreedToTOS"))
        {
            StartCoroutine(ShowTOS(0.5f));
        }
        else
        {
            AgreedToTos();
        }
    }

    private IEnumerator ShowTOS(float secs)
    {
        // Start and focus regain can both queue the dialog, and this flag keeps two from stacking.
        if (showingTOS) { yield break; }

        showingTOS = true;
        yield return new WaitForSeconds(secs);
        string[] buttons = new string[] { Localizer.String("gr_337"), Localizer.String("gr_338"), Localizer.String("gr_428") };
        NPBinding.UI.ShowAlertDialogWithMultipleButtons(Localizer.String("gr_427"), Localizer.String("gr_429", false, Localizer.String("gr_428")),
            buttons, OnButtonPressed);
    }

    private void OnButtonPressed(string buttonPressed)
    {
        // Buttons are matched by their localized labels, so these keys must match the ones in
        // ShowTOS's button array.
        if (buttonPressed == Localizer.String("gr_337"))
        {
            Application.OpenURL("https://www.studio.example/about/termsofservice");
        }
        else if (buttonPressed == Localizer.String("gr_338"))
        {
            Application.OpenURL("https://www.studio.example/about/privacy");
        }
        else
        {
            PlayerPrefs.SetInt("agreedToTOS", 1);
            GameController.Save();

            //analytics: agreed to tos
            AnalyticsManager.CustomEvent("AgreedToTOS", null);

            AgreedToTos();
        }
        // The flag is cleared after any button, so a focus regain without agreement shows the
        // dialog again.
        showingTOS = false;
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // The dialog is retried only when the app gains focus.
        if (hasFocus)
        {
            if (!PlayerPrefs.HasKey("agreedToTOS"))
            {
                StartCoroutine(ShowTOS(0.5f));
            }
        }
    }

    private void AgreedToTos()
    {
        if (!PlayerPrefs.HasKey("SawTutorialPanels"))
        {
            TutorialPanels.Instance().OpenTutorialPanels();
        }
        else
        {
            OpenMenu(MenuType.START);
        }
    }

    public static MenusManager Instance()
    {
        return instance;
    }

    public void OpenMenu(MenuType menuType)
    {
        if (!menuCamera.enabled)
        {
            menuCamera.enabled = true;
        }

        // The camera is re-enabled before this early return, so reopening the current menu still
        // turns it back on.
        if (menuType == curMenu)
        {
            return;
        }

        lastMenu = curMenu;
        curMenu = menuType;

        foreach (Menu menu in menus)
        {
            if (menu.menuType == menuType)
            {
                menu.OpenMenu();
            }
            else
            {
                menu.CloseMenu();
            }
        }

        menuLight.SetActive(true);
    }

    public void CloseAllMenus()
    {
        menuCamera.enabled = false;

        foreach (Menu menu in menus)
        {
            menu.CloseMenu();
        }
        // Resetting to the sentinel lets a later OpenMenu reopen the menu that was last shown.
        curMenu = MenuType.COUNT;
        menuLight.SetActive(false);
        MenuArena.Instance().Hide();
    }

    public MenuType GetCurMenuType()
    {
        return curMenu;
    }

    //transitions
    public void PrepareCharacterMenuTransition()
    {
        transitionMenuType = MenuType.CHARACTER;
    }

    public void PrepareFriendsMenuTransition()
    {
        transitionMenuType = MenuType.FRIENDS;
    }

    public void TransitionFromStartMenu()
    {
        // Opens CHARACTER unless a Prepare method changed the target beforehand.
        OpenMenu(transitionMenuType);
    }

    public void OpenMatchmakingMenu()
    {
        matchmakingPanelObj.SetActive(true);
    }
}
