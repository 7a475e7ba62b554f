/*
 * Guides AR arena placement through a timed step machine: detected planes register into a list,
 * and AdvanceSetup moves between scanning, found, placing, failure, done and complete based on
 * plane count and elapsed time. Accept and DismissFailureMessage let the user move the machine
 * forward or restart it. Touch handlers are added and removed in pairs through EasyTouch events,
 * and a static instance gives other code the last awakened menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuArSetup : Menu
{
    /// <summary>
    /// COUNT is not a real step: in prevSetupStep it marks a reset, and in setupStep it marks the
    /// finished state.
    /// </summary>
    private enum ArSetupStep { SCAN, FOUND, PLACE, FAIL, DONE, COMPLETE, COUNT }
    
    /// <summary>
    /// The plane list holds no duplicates, and its count drives the SCAN, PLACE and FAIL
    /// transitions.
    /// </summary>
    private List<ArPlane> planes = new List<ArPlane>();
    
    // Camera for rendering background AR frame.
    [SerializeField] private Camera arSetupCamera_arKit;
    [SerializeField] private Camera arSetupCamera_arCore;
    // The prefab for visualizing detected planes.
    [SerializeField] private GameObject planePrefab;
    // The AR frame for placing the arena.
    [SerializeField] private Transform arFrameTransform;
    [SerializeField] private GameObject scanAreaMessage;
    [SerializeField] private GameObject surfaceFoundMessage;
    [SerializeField] private GameObject tapDragMessage;
    [SerializeField] private GameObject failMessage;
    [SerializeField] private GameObject completeMessage;
    [SerializeField] private GameObject dismissButton;
    [SerializeField] private GameObject acceptButton;
    [SerializeField] private ArModeButton arModeButton;

    private bool isOpen = false;
    private float twistAngle;
    private float openTime;
    private ArSetupStep setupStep = ArSetupStep.SCAN;
    private ArSetupStep prevSetupStep;

    private static MenuArSetup _instance;
    private bool isRotating = false;
    private float foundTime;
    private float completeTime;

    protected override void Awake()
    {
        base.Awake();
        _instance = this;
    }

    public static MenuArSetup Instance()
    {
        return _instance;
    }

    public override void OpenMenu()
    {
        if (!ArSupportWrapper.Instance().ArIsSupported())
            return;
    }

    public override void CloseMenu()
    {
    }

    private void OnPosition(Gesture g)
    {
    }

    private void OnRotate(Gesture g)
    {
    }

    private void OnRotateEnd(Gesture g)
    {
    }

    /// <summary>
    /// Calling this twice without DisableTouch would subscribe each handler twice, so every touch
    /// event would run it twice.
    /// </summary>
    private void EnableTouch()
    {
        EasyTouch.On_TouchUp += OnPosition;
        EasyTouch.On_Swipe += OnRotate;
        EasyTouch.On_SwipeEnd += OnRotateEnd;
    }

    private void DisableTouch()
    {
        EasyTouch.On_TouchUp -= OnPosition;
        EasyTouch.On_Swipe -= OnRotate;
        EasyTouch.On_SwipeEnd -= OnRotateEnd;
    }

    public void RegisterPlane(ArPlane plane)
    {
        if(!planes.Contains(plane))
            planes.Add(plane);
    }

    public void DeregisterPlane(ArPlane plane)
    {
        planes.Remove(plane);
    }

    void Update()
    {
    }

    // returns true if the set up step changed
    private bool AdvanceSetup()
    {
        // Saves the step before the switch so the return value can report a transition; a COUNT
        // marker is left in place so the first call after DismissFailureMessage reports a change.
        if (prevSetupStep != ArSetupStep.COUNT)
            prevSetupStep = setupStep;

        switch(setupStep)
        {
            case ArSetupStep.SCAN:
                // Example: opened at time 10, planes seen before 15 still wait until 15 to reach
                // FOUND, and with no planes by 25 the step becomes FAIL.
                if (Time.time >= openTime + 5.0f && planes.Count > 0)
                {
                    setupStep = ArSetupStep.FOUND;
                    foundTime = Time.time;
                }
                else if (Time.time >= openTime + 15.0f)
                {
                    setupStep = ArSetupStep.FAIL;
                }
                break;
            case ArSetupStep.FOUND:
                if (Time.time >= foundTime + 2.0f)
                {
                    setupStep = ArSetupStep.PLACE;
                }
                break;
            case ArSetupStep.PLACE:
                // Losing every plane drops back to FAIL, while an active AR frame moves on to
                // DONE, which then waits for Accept.
                if (planes.Count == 0)
                {
                    setupStep = ArSetupStep.FAIL;
                }
                else if (arFrameTransform.gameObject.activeSelf)
                {
                    setupStep = ArSetupStep.DONE;
                }
                break;
            case ArSetupStep.FAIL:
                if (planes.Count > 0)
                {
                    setupStep = ArSetupStep.FOUND;
                    foundTime = Time.time;
                }
                break;
            case ArSetupStep.DONE:
                break;
            case ArSetupStep.COMPLETE:
                // Three seconds after Accept the start menu opens and the step becomes COUNT,
                // where no case matches and later calls report no change.
                if (Time.time >= completeTime + 3.0f)
                {
                    MenusManager.Instance().OpenMenu(MenuType.START);
                    setupStep = ArSetupStep.COUNT;
                }
                break;
        }

        bool changed = !(prevSetupStep == setupStep);
        // The reset marker counts as a change once; later calls compare steps again.
        prevSetupStep = setupStep;
        return changed;
    }

    public void RepopulateArFrame()
    {
    }

    private IEnumerator WaitThenChangeLayer(Body b)
    {
        yield return null;
    }

    public void Cancel()
    {
        MenusManager.Instance().OpenMenu(MenuType.START);

        if(GameController.arMode == true)
            arModeButton.OnPressed();
    }

    public void DismissFailureMessage()
    {
        // Restarting the clock gives the scan a fresh 5 and 15 second window.
        openTime = Time.time;
        setupStep = ArSetupStep.SCAN;
        prevSetupStep = ArSetupStep.COUNT;
    }

    public void Accept()
    {
        // Accept does nothing until placement has reached DONE.
        if(setupStep == ArSetupStep.DONE)
        {
            // Store twist angle
            GameController.arTwistAngle = arFrameTransform.transform.rotation.eulerAngles.y;

            // The three-second countdown in COMPLETE is measured from this time.
            completeTime = Time.time;
            setupStep = ArSetupStep.COMPLETE;
        }
    }
}
