// The host: the engine's part and no more. It registers and loads the GameLobby scene, runs frames
// of 1/60 s and turns typed commands into what a player does: taps, the pointer on the garage car,
// keys, physics contacts, and the second online player.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using ExitGames.Client.Photon;
using Photon.Pun;
using UnityEngine;

namespace GameHost
{
    public static class Host
    {
        /// <summary>
        /// The usage text that Execute's default branch appends to its "unknown command" reply; the
        /// first word of each entry is a case label in Execute's switch.
        /// </summary>
        public const string Commands =
            "run <seconds> | tap <button> | touch <object> | key <Space|A|B|L|Q> | collide <a> <b> [seconds] | " +
            "trigger <a> <b> [seconds] | remote-room <name> [max] | remote-join key=value ... | remote-props key=value ... | print";

        /// <summary>Starts the game: the saved-game file (null keeps it in memory), then the scene.</summary>
        public static void Start(string saveFile)
        {
            // Engine and server state are cleared before anything loads, so a second Start begins
            // with no rooms, no queued callbacks and an unconnected client.
            Engine.Reset();
            PhotonServer.Reset();
            // Set before the scene loads, so anything the scene reads from PlayerPrefs while
            // loading comes from this file.
            PlayerPrefs.FilePath = saveFile;
            Engine.RegisterScene(GameLobby.Name, GameLobby.Build);
            Engine.LoadScene(GameLobby.Name);
        }

        /// <summary>
        /// Reads word i as an invariant-culture float, so "1.5" means one and a half in any locale;
        /// a missing word gives 0, and a malformed one throws FormatException.
        /// </summary>
        static float Seconds(string[] w, int i) { return w.Length > i ? float.Parse(w[i], CultureInfo.InvariantCulture) : 0f; }

        /// <summary>Runs one command line and returns what it shows.</summary>
        public static string Execute(string line)
        {
            // Runs of spaces or tabs count as one separator, so "run   2" gives ["run", "2"]; a
            // blank line, or a line whose first word starts with #, returns nothing.
            string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) return "";
            switch (w[0])
            {
                case "run": Engine.Run(Seconds(w, 1)); return "";
                // A missing argument makes w[1] throw IndexOutOfRangeException, which reaches the
                // caller as an error.
                case "tap": return Tap(w[1]);
                case "touch": return Touch(w[1]);
                case "key":
                    // Enum.Parse here is case-sensitive: "Space" works and "space" throws. One
                    // frame then runs so that the press has a frame to act in.
                    Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
                    Engine.Frame();
                    return "";
                case "collide": return Contact(false, w[1], w[2], Seconds(w, 3));
                case "trigger": return Contact(true, w[1], w[2], Seconds(w, 3));
                case "remote-room":
                    // Max players defaults to 2. The int is cast to byte and wraps, so 258 becomes
                    // 2.
                    PhotonServer.RemoteCreatesRoom(w[1], (byte)(w.Length > 2 ? int.Parse(w[2]) : 2));
                    return "";
                case "remote-join":
                case "remote-props":
                    // Each later word is key=value with an integer value: "gold=5" stores "gold" →
                    // 5. A repeated key keeps its last value. A word without '=' throws
                    // IndexOutOfRangeException.
                    var props = new Hashtable();
                    foreach (string kv in w.Skip(1))
                    {
                        string[] p = kv.Split('=');
                        props[p[0]] = int.Parse(p[1]);
                    }
                    if (w[0] == "remote-join")
                    {
                        // RemoteJoinsLocalRoom throws if the local player is in no room, or if
                        // that room is closed or full.
                        PhotonServer.RemoteJoinsLocalRoom("Rival", props);
                    }
                    else
                    {
                        // The other player already in the local player's room sends its properties.
                        PhotonNetwork.PlayerList.First(p => p != PhotonNetwork.LocalPlayer).SetCustomProperties(props);
                    }
                    return "";
                case "print": return Print();
                default: return "unknown command; commands: " + Commands;
            }
        }

        /// <summary>
        /// Turns a null lookup into an ArgumentException that names the object, instead of a null
        /// dereference later on.
        /// </summary>
        static GameObject Find(string name)
        {
            GameObject go = Engine.Find(name);
            if (go == null) throw new ArgumentException("no object named " + name);
            return go;
        }

        /// <summary>
        /// Tap and Print share this test, so the button list that print shows matches what tap
        /// accepts.
        /// </summary>
        static bool CanTap(GameObject go)
        {
            Collider c = go.GetComponent<Collider>();
            return go.activeInHierarchy && go.GetComponent<Button>() != null && (c == null || c.enabled);
        }

        public static string Tap(string name)
        {
            Engine.StartPass();
            // Of several objects with the same name, the first tappable one is used, so a hidden
            // duplicate doesn't block a visible one.
            GameObject go = Engine.SceneObjects().FirstOrDefault(g => g.name == name && CanTap(g));
            if (go == null) return name + " can't be tapped now";
            // The click handler runs synchronously within this command; no frame passes.
            go.GetComponent<Button>().onClick();
            return "";
        }

        /// <summary>The pointer over the object, then the garage's touch handler, which raycasts from it.</summary>
        public static string Touch(string name)
        {
            Engine.StartPass();
            // Projects the object's world position through the main camera into screen
            // coordinates. The garage handler's raycast from that pointer then runs back along the
            // same line.
            Input.mousePosition = Camera.main.WorldToScreenPoint(Find(name).transform.position);
            MenuControl.Menu.Control();
            return "";
        }

        /// <summary>Enter at once, Stay each fixed step for the seconds given, then Exit, to both objects.</summary>
        public static string Contact(bool trigger, string a, string b, float seconds)
        {
            Engine.StartPass();
            GameObject ga = Find(a), gb = Find(b);
            Collider2D ca = ga.GetComponent<Collider2D>(), cb = gb.GetComponent<Collider2D>();
            // This is a closure, so it is checked again on every fixed step: disabling,
            // deactivating or ignoring either collider mid-contact stops the Stay messages.
            Func<bool> touching = () => ca != null && cb != null && ga.activeInHierarchy && gb.activeInHierarchy
                && ca.enabled && cb.enabled && !Physics2D.GetIgnoreCollision(ca, cb);
            if (!touching()) return a + " and " + b + " can't touch";
            Action<string> send = phase =>
            {
                string kind = trigger ? "OnTrigger" : "OnCollision";
                // The contact point is the midpoint of the two positions: (0,0,0) and (2,4,0) give
                // (1,2,0).
                var point = new ContactPoint2D { point = (ga.transform.position + gb.transform.position) / 2f };
                // Each side receives the other's collider. With trigger false and phase "Enter",
                // the message name is "OnCollisionEnter2D".
                Engine.SendMessage(ga, kind + phase + "2D", trigger ? (object)cb : new Collision2D { collider = cb, contacts = new[] { point } });
                Engine.SendMessage(gb, kind + phase + "2D", trigger ? (object)ca : new Collision2D { collider = ca, contacts = new[] { point } });
            };
            send("Enter");
            Action stay = () => { if (touching()) send("Stay"); };
            Engine.FixedStep += stay;
            Engine.Run(seconds);
            // Removed after the run, so later frames don't keep sending Stay.
            Engine.FixedStep -= stay;
            // Unity's bool conversion is false for a destroyed object, so Exit is skipped if
            // either object was destroyed during the contact.
            if (ga && gb) send("Exit");
            return "";
        }

        /// <summary>The screen: each active label's name and text, the buttons that can be tapped now, and what GUI.Label drew.</summary>
        public static string Print()
        {
            var sb = new StringBuilder();
            // Two decimals in invariant culture: 1.5 seconds prints "time 1.50 s".
            sb.AppendLine("time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s");
            foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
                sb.AppendLine("label " + label.name + ": " + label.text);
            foreach (UISprite s in UnityEngine.Object.FindObjectsOfType<UISprite>().Where(s => s.spriteName != ""))
                sb.AppendLine("sprite " + s.name + ": " + s.spriteName);
            foreach (AudioSource a in UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying && a.clip != null))
                sb.AppendLine("audio " + a.name + ": " + a.clip.name + " volume " + a.volume.ToString(CultureInfo.InvariantCulture)
                    + (a.loop ? " loop" : "") + (a.mute ? " muted" : ""));
            // If there is no main camera or no targets component, the null chain falls to the
            // empty array, and the line reads "camera size  targets ".
            sb.AppendLine("camera size " + Camera.main?.orthographicSize.ToString(CultureInfo.InvariantCulture) + " targets "
                + string.Join(", ", Camera.main?.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2D>()?.CameraTargets.Select(t => t.name) ?? new string[0]));
            foreach (Car c in UnityEngine.Object.FindObjectsOfType<Car>())
                sb.AppendLine("car " + c.name + ": " + string.Join(", ", c.Weapon1.Concat(c.Weapon2).Concat(c.FrontWheel).Concat(c.BackWheel).Where(p => p.activeSelf).Select(p => p.name)));
            sb.AppendLine("buttons: " + string.Join(", ", Engine.SceneObjects().Where(CanTap).Select(g => g.name)));
            foreach (string text in GUI.drawn) sb.AppendLine("gui: " + text);
            // TrimEnd drops AppendLine's final newline, so the caller's WriteLine doesn't print a
            // blank line.
            return sb.ToString().TrimEnd();
        }
    }
}
