/*
 * Persistent singleton that delays a menu switch behind an animation. DoTransition stores the
 * target menu, sets the transitioning flag and fires the "go" trigger. OpenNewMenu later opens the
 * stored menu and clears the flag.
 */
using UnityEngine;

public class MenuTransition : MonoBehaviour {

    private Animator anim;

    private static MenuTransition menuTransition;

    private MenuType changeMenu;

    private bool _transitioning = false;

    public static MenuTransition Instance() {
        return menuTransition;
    }

    private void Awake() {
        DontDestroyOnLoad(gameObject);
        // Each Awake overwrites the static reference, so the most recently woken instance wins.
        menuTransition = this;
        anim = GetComponent<Animator>();
    }

    public void DoTransition(MenuType menuType) {
        changeMenu = menuType;
        _transitioning = true;
        anim.SetTrigger("go");
    }

    public void OpenNewMenu() {
        MenusManager.Instance().OpenMenu(changeMenu);
        _transitioning = false;
    }

    public bool IsTransitioning() {
        return _transitioning;
    }
}
