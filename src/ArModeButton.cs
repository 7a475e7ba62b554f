using UnityEngine;

/// <summary>
/// The AR mode toggle; turning AR mode on opens the AR setup.
/// </summary>
public class ArModeButton : MonoBehaviour
{
    public void OnPressed()
    {
        GameController.arMode = !GameController.arMode;
        if (GameController.arMode)
        {
            MenusManager.Instance().OpenMenu(MenuType.AR_SETUP);
        }
    }
}
