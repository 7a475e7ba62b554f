using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

namespace Host
{
    // The player's typed input (wait, press, type, slide, answer, touch, drag, release, back, pause, resume, link, screen) and
    // the other players on the game-server stand-in (room, friend).
    public class Commands
    {
        private readonly TextWriter output;
        private int urlsShown, eventsShown, sharesShown, scoresShown, leaderboardsShown;
        private string notificationsShown = "";
        private bool quitShown;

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
                case "type":
                    Type(rest);
                    Engine.Step();
                    break;
                case "slide":
                    Slide(rest);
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
                    float[] xy = rest.Split(' ').Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                    if (words[0] == "touch")
                    {
                        EasyTouch.Touch((int)xy[0], xy[1], xy[2]);
                    }
                    else
                    {
                        EasyTouch.Drag((int)xy[0], xy[1], xy[2]);
                    }
                    Engine.Step();
                    break;
                case "release":
                    EasyTouch.Release(int.Parse(rest));
                    Engine.Step();
                    break;
                case "back":
                    Input.PressKey(KeyCode.Escape);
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

        // "press NAME" taps the control NAME that is on screen (NAME: its object's name or the end of its path, such as
        // MissionSlot1/Claim; NAME#N the Nth of several): a button runs what the scene wired to it, a toggle flips.
        private void Press(string name)
        {
            Selectable control = OnScreen<Selectable>(name);
            if (control is Button button)
            {
                Send(button.onClick.Invoke);
            }
            else if (control is Toggle toggle)
            {
                Send(() => toggle.isOn = !toggle.isOn);
            }
        }

        // "type NAME TEXT" types TEXT (empty too) into the input field NAME on screen and ends the edit.
        private void Type(string line)
        {
            string[] parts = line.Split(new[] { ' ' }, 2);
            InputField field = OnScreen<InputField>(parts[0]);
            if (field != null)
            {
                field.text = parts.Length > 1 ? parts[1] : "";
                Send(() => field.onEndEdit.Invoke(field.text));
            }
        }

        // "slide NAME VALUE" moves the slider NAME on screen to VALUE (kept within its range), running what the scene wired to it.
        private void Slide(string line)
        {
            string[] parts = line.Split(' ');
            Slider slider = OnScreen<Slider>(parts[0]);
            if (slider != null)
            {
                Send(() => slider.value = float.Parse(parts[1], CultureInfo.InvariantCulture));
            }
        }

        // As in Unity's event system, an exception in a control's handler is logged and the game goes on (a handler
        // that the scene saved by name is called through reflection, which wraps its exception).
        private static void Send(Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
            }
        }

        private T OnScreen<T>(string name) where T : Selectable
        {
            int index = 1;
            int hash = name.LastIndexOf('#');
            if (hash >= 0 && int.TryParse(name.Substring(hash + 1), out index))
            {
                name = name.Substring(0, hash);
            }
            T control = Taps.OnScreen<T>().Where(c => ("/" + Path(c.transform)).EndsWith("/" + name)).Skip(index - 1).FirstOrDefault();
            if (control == null)
            {
                output.WriteLine("nothing on screen is " + name + (hash >= 0 ? "#" + index : ""));
            }
            return control;
        }

        // What the screen shows: the open menu, the controls a finger reaches, and every active text.
        private void Screen()
        {
            MenusManager menus = MenusManager.Instance();
            output.WriteLine("menu: " + (menus != null ? menus.GetCurMenuType().ToString() : "none"));
            output.WriteLine("controls: " + string.Join(", ", Taps.OnScreen<Selectable>().Where(c => c is Button || c is Toggle || c is InputField || c is Slider).GroupBy(c => c.name)
                .Select(g => g.Count() > 1 ? g.Key + "#1.." + g.Count() : g.Key)));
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
        // analytics events, shared pictures, leaderboard, scheduled notifications and quitting.
        private void ShowNews()
        {
            if (Application.hasQuit && !quitShown)
            {
                quitShown = true;
                output.WriteLine("the app quit");
            }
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
