using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace Host
{
    // The player's typed input (wait, press, answer, touch, drag, release, pause, resume, link, screen) and the other
    // players on the game-server stand-in (room, friend).
    public class Commands
    {
        private readonly TextWriter output;
        private int urlsShown, eventsShown, sharesShown, scoresShown, leaderboardsShown;
        private string notificationsShown = "";

        public Commands(TextWriter output)
        {
            this.output = output;
        }

        public void Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            string rest = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "wait":
                    Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                    break;
                case "press":
                    Press(rest);
                    Engine.Step();
                    break;
                case "answer":
                    if (!NPBinding.UI.Answer(rest))
                    {
                        output.WriteLine("no dialog has the button " + rest);
                    }
                    Engine.Step();
                    break;
                case "touch":
                case "drag":
                    float[] xy = rest.Split(' ').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                    if (words[0] == "touch")
                    {
                        EasyTouch.Touch(xy[0], xy[1]);
                    }
                    else
                    {
                        EasyTouch.Drag(xy[0], xy[1]);
                    }
                    Engine.Step();
                    break;
                case "release":
                    EasyTouch.Release();
                    Engine.Step();
                    break;
                case "pause":
                    Engine.SendApplicationFocus(false);
                    Engine.SendApplicationPause(true);
                    Engine.Step();
                    break;
                case "resume":
                    Engine.SendApplicationPause(false);
                    Engine.SendApplicationFocus(true);
                    Engine.Step();
                    break;
                case "link":
                    // The app is opened by a link (a friend invite): the platform hands it over, then the app resumes.
                    GameController.pendingDeepLink = rest;
                    Engine.SendApplicationPause(false);
                    Engine.SendApplicationFocus(true);
                    Engine.Step();
                    break;
                case "room":
                    Room(rest.Split(' '));
                    Engine.Step();
                    break;
                case "friend":
                    // Another player on the game server: "friend ID [ROOM]" puts them online, in that room if given.
                    string[] friend = rest.Split(' ');
                    PhotonServer.SetFriendOnline(friend[0], friend.Length > 1 ? friend[1] : null);
                    Engine.Step();
                    break;
                case "screen":
                    Screen();
                    break;
                default:
                    output.WriteLine("unknown command: " + words[0]);
                    break;
            }
            ShowNews();
        }

        // Another player's room on the game server: "room NAME MAX COUNT [key=value ...]" (int values where they parse).
        private static void Room(string[] words)
        {
            ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
            foreach (string pair in words.Skip(3))
            {
                string[] kv = pair.Split('=');
                properties[kv[0]] = int.TryParse(kv[1], out int number) ? (object)number : kv[1];
            }
            PhotonServer.AddRoom(words[0], int.Parse(words[1]), int.Parse(words[2]), properties);
        }

        // "Type.Method [arg]" or "Type@objectName.Method [arg]": what a tap on a button wired to that method does;
        // "Type#N.Method" taps the Nth of several (the Nth entry of a list); "Button@objectName.onClick" taps a button
        // that the scene wired to other objects.
        private void Press(string text)
        {
            string[] parts = text.Split(new[] { ' ' }, 2);
            int dot = parts[0].LastIndexOf('.');
            string target = parts[0].Substring(0, dot);
            string method = parts[0].Substring(dot + 1);
            string objectName = null;
            int at = target.IndexOf('@');
            if (at >= 0)
            {
                objectName = target.Substring(at + 1);
                target = target.Substring(0, at);
            }
            int index = 1;
            int hash = target.IndexOf('#');
            if (hash >= 0)
            {
                index = int.Parse(target.Substring(hash + 1));
                target = target.Substring(0, hash);
            }
            Type type = typeof(MenusManager).Assembly.GetType(target) ?? typeof(UnityEngine.UI.Button).Assembly.GetType("UnityEngine.UI." + target);
            if (type == null)
            {
                output.WriteLine("no type " + target);
                return;
            }
            Component component = Live(type).Where(c => c.gameObject.activeInHierarchy && (objectName == null || c.gameObject.name == objectName))
                .Skip(index - 1).FirstOrDefault();
            if (component == null)
            {
                output.WriteLine("no live " + target + (objectName != null ? " on " + objectName : ""));
                return;
            }
            MethodInfo info = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == (parts.Length > 1 ? 1 : 0));
            // A button that the scene wired to other objects (e.g. Button@InfoButton.onClick) is tapped through its event.
            if (info == null && type.GetField(method)?.GetValue(component) is UnityEngine.Events.UnityEvent tap)
            {
                tap.Invoke();
                return;
            }
            if (info == null)
            {
                output.WriteLine("no public method " + target + "." + method);
                return;
            }
            object[] args;
            try
            {
                args = parts.Length > 1 ? new[] { Convert(parts[1], info.GetParameters()[0].ParameterType) } : new object[0];
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
            {
                output.WriteLine(parts[1] + " is not a " + info.GetParameters()[0].ParameterType.Name);
                return;
            }
            try
            {
                info.Invoke(component, args);
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, an exception in a button's handler is logged and the game goes on.
                Debug.LogException(e.InnerException);
            }
        }

        private static object Convert(string value, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.Parse(type, value);
            }
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        // Live components of a type, those on active objects first, then those of exactly that type (a player before a bot).
        public static IEnumerable<Component> Live(Type type)
        {
            MethodInfo find = typeof(UnityEngine.Object).GetMethod("FindObjectsOfType", Type.EmptyTypes).MakeGenericMethod(type);
            return ((Component[])find.Invoke(null, null)).OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1).ThenBy(c => c.GetType() == type ? 0 : 1);
        }

        // What the screen shows: the open menu, an open native dialog and every active text.
        private void Screen()
        {
            MenusManager menus = MenusManager.Instance();
            output.WriteLine("menu: " + (menus != null ? menus.GetCurMenuType().ToString() : "none"));
            foreach (UnityEngine.UI.Text text in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>())
            {
                if (text.isActiveAndEnabled && !string.IsNullOrEmpty(text.text))
                {
                    output.WriteLine("  " + Path(text.transform) + ": " + text.text);
                }
            }
            foreach (TMPro.TMP_Text text in UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>())
            {
                if (text.isActiveAndEnabled && !string.IsNullOrEmpty(text.text))
                {
                    output.WriteLine("  " + Path(text.transform) + ": " + text.text);
                }
            }
            World.Show(output);
        }

        // Shows a native dialog while it is open, and what the game asked of the platform since the last command: URLs,
        // analytics events, shared pictures, leaderboard and scheduled notifications.
        private void ShowNews()
        {
            UI.AlertDialog dialog = NPBinding.UI.OpenDialog;
            if (dialog != null)
            {
                output.WriteLine("dialog: " + dialog.Title + " | " + dialog.Message + " | buttons: " + string.Join(", ", dialog.Buttons));
            }
            while (urlsShown < Application.OpenedURLs.Count)
            {
                output.WriteLine("opened URL: " + Application.OpenedURLs[urlsShown++]);
            }
            while (eventsShown < UnityEngine.Analytics.Analytics.events.Count)
            {
                var e = UnityEngine.Analytics.Analytics.events[eventsShown++];
                string data = e.data == null ? "" : " " + string.Join(", ", e.data.Select(d => d.Key + "=" + d.Value));
                output.WriteLine("analytics: " + e.name + data);
            }
            while (sharesShown < EasyMobile.Sharing.Shared.Count)
            {
                output.WriteLine("shared picture: " + EasyMobile.Sharing.Shared[sharesShown++].Filename);
            }
            while (scoresShown < AppAdvisory.social.LeaderboardManager.ReportedScores.Count)
            {
                output.WriteLine("leaderboard score: " + AppAdvisory.social.LeaderboardManager.ReportedScores[scoresShown++]);
            }
            for (; leaderboardsShown < AppAdvisory.social.LeaderboardManager.LeaderboardShown; leaderboardsShown++)
            {
                output.WriteLine("leaderboard shown");
            }
            string notifications = string.Join("; ", Assets.SimpleAndroidNotifications.NotificationManager.Scheduled
                .Select(n => n.Title + " in " + n.Delay));
            if (notifications != notificationsShown)
            {
                notificationsShown = notifications;
                output.WriteLine("notifications scheduled: " + (notifications.Length > 0 ? notifications : "none"));
            }
        }

        private static string Path(Transform t)
        {
            return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
        }
    }
}
