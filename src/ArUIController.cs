using UnityEngine;

/// <summary>
/// The AR match UI: the tap-to-place prompt while the play surface is aimed, and quitting.
/// </summary>
public class ArUIController : Singleton<ArUIController>
{
    [SerializeField]
    private ArPlaySurface playSurface;
    [SerializeField]
    private GameObject placementPrompt;

    private void Update()
    {
        // Placement made here or by the surface's owner elsewhere takes the prompt down.
        if (playSurface.finalized && placementPrompt.activeSelf)
        {
            placementPrompt.SetActive(false);
        }
    }

    public bool IsWaitingForPlacement()
    {
        return placementPrompt.activeSelf;
    }

    /// <summary>
    /// The tap on the prompt; the surface ignores it while it is hidden (no surface is aimed at).
    /// </summary>
    public void OnPlacePressed()
    {
        playSurface.FinalizePlacement();
    }

    public void OnQuitPressed()
    {
        ArModeController.Instance.QuitArMode();
    }
}
