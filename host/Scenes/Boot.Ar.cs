using GoogleARCore.Examples.Common;
using UnityEngine;
using Make = Host.Build;

namespace Host.Scenes
{
    // The boot scene's AR part: the ARCore manager that ArSupportWrapper switches on for an AR session (it shows
    // detected planes, of which this device finds none), the AR mode button in the start menu (hidden, as AR is
    // unsupported), and what the AR setup menu reads.
    public static partial class Boot
    {
        static partial void BuildAr()
        {
            GameObject arCore = Make.Get<GameObject>(ArSupport, "arCoreManager");
            GameObject plane = Make.Object("DetectedPlane", arCore, false);
            plane.AddComponent<MeshRenderer>();
            plane.AddComponent<DetectedPlaneVisualizer>();
            plane.AddComponent<ArPlane>();
            Make.Add<ARCoreController>(arCore, ("TrackedPlanePrefab", plane));

            // ArButton hides the button when the start menu first shows it; nothing shows it again.
            GameObject button = Make.Get<GameObject>(ArSupport, "arModeButton");
            button.transform.SetParent(Menus[MenuType.START].transform, false);
            button.SetActive(true);
            button.AddComponent<ArButton>();
            ArModeButton arModeButton = button.AddComponent<ArModeButton>();
            button.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(arModeButton.OnPressed);

            Make.Set(MenuComponents[MenuType.AR_SETUP], "arModeButton", arModeButton);
            Make.Set(MenuComponents[MenuType.AR_SETUP], "planePrefab", plane);
            Make.Set(MenuComponents[MenuType.AR_SETUP], "arFrameTransform", Make.Object("ArFrame", Menus[MenuType.AR_SETUP], false).transform);
            Tap(Menus[MenuType.AR_SETUP], "Cancel", ((MenuArSetup)MenuComponents[MenuType.AR_SETUP]).Cancel);
        }
    }
}
