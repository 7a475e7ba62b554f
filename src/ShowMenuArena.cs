/*
 * Shows the menu arena on enable, if one currently exists.
 */
using UnityEngine;

public class ShowMenuArena : MonoBehaviour
{
    private void OnEnable()
    {
        if (MenuArena.Instance() != null) {
            MenuArena.Instance().Show();
        }
    }
}
