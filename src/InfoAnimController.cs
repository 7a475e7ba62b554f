/*
 * Keeps the most recently awakened instance as a static singleton and shows a message, given
 * directly or looked up by localization id, by setting the text and replaying the animation.
 */
using UnityEngine;

public class InfoAnimController : MonoBehaviour
{
    [SerializeField] private Animation anim;
    [SerializeField] private UnityEngine.UI.Text text;
    private static InfoAnimController infoAnimController;

    public static InfoAnimController Instance()
    {
        return infoAnimController;
    }

    private void Awake()
    {
        infoAnimController = this;
    }

    public void ShowInfo(string s)
    {
        text.text = s;
        anim.Play();
    }

    public void ShowLocalizedInfo(string id)
    {
        text.text = Localizer.String(id);
        anim.Play();
    }
}
