using System;
using UnityEngine;
using UnityEngine.UI;
using Make = Host.Build;

namespace Host.Scenes
{
    // Sharing, leaderboards, notifications and the timed events: the two snapshot rigs, the share and leaderboard
    // buttons, the shares counter, the event manager and the start menu's event panel.
    public static partial class Boot
    {
        // Where the events server is reached (EVENTS_SERVER, e.g. http://127.0.0.1:8765 for
        // `dotnet run --project stubs/EventsServer -- 8765`); never the fixed host in EventManager.
        public const string EventsServerSetting = "EVENTS_SERVER";
        public const string DefaultEventsServer = "http://127.0.0.1:8765";

        static partial void BuildSharing()
        {
            WWW.HostOverride = Environment.GetEnvironmentVariable(EventsServerSetting) ?? DefaultEventsServer;
            GameObject events = Make.Object("EventManager");
            Make.Add<EventManager>(events, ("defaultEventImage", new Texture2D(8, 8, TextureFormat.ARGB32, false)),
                ("map1EventImages", new Texture2D[0]));
            Make.Add<Notifications>(events);
            GameObject start = Menus[MenuType.START];
            GameObject eventPanel = Make.Object("EventPanel", start, false);
            Make.Set(StartMenu, "eventPanel", eventPanel);
            Make.Set(StartMenu, "eventTimeText", Make.Label(eventPanel, "TimeLeft"));
            GameObject leaderboards = Make.Object("LeaderboardsButton", start);
            leaderboards.AddComponent<Button>().onClick.AddListener(Make.Add<LeaderboardsButton>(leaderboards).OnClick);

            // The snapshot rigs: camera, stand and rank, shown only while a picture is made.
            SnapshotRig<HighScoreSnapshot, SnapshotCamera>("HighScoreSnapshot", "highScoreSnapshot");
            SnapshotRig<ShareSnapshot, SnapshotShareCamera>("ShareSnapshot", "shareSnapshot");

            // The results' picture button shares this match's picture; the character menu's sharing panel
            // shares the last picture and counts the shares that unlock the share prizes.
            GameObject picture = Make.Get<Animator>(MenuComponents[MenuType.MP_MATCH_OVER], "pictureButton").gameObject;
            Share(picture);
            GameObject sharing = Make.Object("SharingUI", Menus[MenuType.CHARACTER]);
            Make.Add<SharingUI>(sharing);
            Share(Make.Object("ShareButton", sharing));
            Make.Add<SharesCount>(Make.Label(sharing, "SharesCount").gameObject);
        }

        static void SnapshotRig<TSnapshot, TCamera>(string name, string cameraField)
            where TSnapshot : Snapshot where TCamera : MonoBehaviour
        {
            GameObject rig = Make.Object(name, Persistent);
            Make.Add<Light>(Make.Object("Light", rig));
            Transform stand = Make.Object("Stand", rig).transform;
            Text rank = Make.Label(rig, "Rank");
            TSnapshot snapshot = Make.Add<TSnapshot>(rig, ("bodyParent", stand), ("rankText", rank),
                ("target", new RenderTexture(512, 512, 24)));
            GameObject camera = Make.Object("SnapshotCamera", rig);
            camera.AddComponent<Camera>();
            Make.Add<TCamera>(camera, (cameraField, snapshot));
        }

        static void Share(GameObject go)
        {
            Button button = go.GetComponent<Button>() ?? go.AddComponent<Button>();
            button.onClick.AddListener(Make.Add<ShareButton>(go).Share);
        }
    }
}
