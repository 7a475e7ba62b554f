using UnityEngine;

/// <summary>
/// Shows one detected AR plane: it counts toward the AR setup's planes while it exists and is
/// drawn only while showPlanes is on.
/// </summary>
public class ArPlane : MonoBehaviour
{
    // Turned off once the play surface is placed, so plane wireframes stop drawing.
    public static bool showPlanes = true;

    private Renderer planeRenderer;

    private void Awake()
    {
        planeRenderer = GetComponent<Renderer>();
    }

    private void OnEnable()
    {
        MenuArSetup.Instance().RegisterPlane(this);
    }

    private void OnDisable()
    {
        MenuArSetup.Instance().DeregisterPlane(this);
    }

    private void Update()
    {
        planeRenderer.enabled = showPlanes;
    }
}
