/*
 * Keeps one arena object alive across scene loads, reachable through a static instance, and shows
 * or hides it by activating the whole object.
 */
using UnityEngine;

public class MenuArena : MonoBehaviour
{
    private static MenuArena _instance;

    public static MenuArena Instance()
    {
        return _instance;
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        _instance = this;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
