using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part for the start: loads scene 0, turns typed commands into keys, mouse moves and
/// frames, and prints what the screen would show.
/// </summary>
public sealed class Session
{
    public Session()
    {
        EngineHost.Reset();
        Level.Register();
        SceneManager.LoadScene(0);
        EngineHost.Step();
    }

    /// <summary>Runs one command; gives the screen after it, or one line saying what was wrong.</summary>
    public string Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string error = words[0] switch
        {
            "hold" when words.Length == 3 => Hold(words[1], words[2]),
            "press" when words.Length == 2 => Hold(words[1], null),
            "look" when words.Length == 3 => Look(words[1], words[2]),
            "wait" when words.Length == 2 => Seconds(words[1], out int frames) ? Frames(frames) : $"not a number of seconds: {words[1]}",
            "goto" when words.Length == 2 => Goto(words[1]),
            "click" when words.Length == 2 => Click(words[1]),
            _ => $"unknown command: {line.Trim()}",
        };
        return error != null ? error + "\n" : $"> {line.Trim()}\n" + Screen();
    }

    static bool Seconds(string text, out int frames)
    {
        bool ok = float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float s) && s >= 0f;
        frames = ok ? (int)Math.Round(s / EngineHost.FrameTime) : 0;
        return ok;
    }

    static string Frames(int count)
    {
        for (int i = 0; i < count && !EngineHost.QuitRequested; i++) EngineHost.Step();
        return null;
    }

    /// <summary>Holds the keys for the time given; without a time, one frame down and one up.</summary>
    static string Hold(string keys, string seconds)
    {
        int frames = 1;
        if (seconds != null && !Seconds(seconds, out frames)) return $"not a number of seconds: {seconds}";
        var names = keys.Split('+');
        foreach (var name in names)
            if (!Enum.IsDefined(typeof(KeyCode), name) || name == nameof(KeyCode.None)) return $"unknown key: {name}";
        EngineHost.Keys.UnionWith(names.Select(Enum.Parse<KeyCode>));
        Frames(frames);
        EngineHost.Keys.Clear();
        return seconds == null ? Frames(1) : null;
    }

    static string Look(string dx, string dy)
    {
        if (!float.TryParse(dx, NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
            || !float.TryParse(dy, NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
            return $"not a mouse move: {dx} {dy}";
        EngineHost.Mouse = new Vector2(x, y);
        return Frames(1);
    }

    static string Goto(string spot)
    {
        if (!Level.Spots.TryGetValue(spot, out var at)) return $"unknown spot: {spot}";
        var player = Player();
        if (player == null) return "no player in this scene";
        player.transform.position = at.position;
        player.transform.rotation = Quaternion.Euler(0f, at.yaw, 0f);
        return Frames(1);
    }

    static string Click(string name)
    {
        var button = EngineHost.Objects.Where(o => o.name == name && o.activeInHierarchy)
            .Select(o => o.GetComponent<Button>()).FirstOrDefault(b => b != null && b.enabled);
        if (button == null) return $"no button to click: {name}";
        button.onClick.Invoke();
        // One frame for the click (a scene asked for loads at its end), one for the scene that is shown.
        return Frames(2);
    }

    static GameObject Player() => EngineHost.Objects.FirstOrDefault(o => o.CompareTag("Player"));

    public string Screen()
    {
        var c = CultureInfo.InvariantCulture;
        var player = Player();
        var vcam = EngineHost.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<CinemachineVirtualCamera>())
            .Where(v => v != null && v.enabled).OrderByDescending(v => v.Priority).FirstOrDefault();
        var camera = Camera.main;
        var sb = new StringBuilder();
        sb.AppendLine(string.Format(c, "time {0:0.00} | {1} | player {2} | camera {3} | fov {4}", Time.time, SceneManager.GetActiveScene().name,
            player != null ? player.transform.position + string.Format(c, " facing {0:0}", player.transform.eulerAngles.y) : "-",
            vcam != null ? vcam.name : "-", camera != null ? camera.fieldOfView.ToString("0.0", c) : "-"));
        foreach (var go in EngineHost.Objects.Where(Visible))
        {
            var text = go.GetComponent<TextMeshProUGUI>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
                sb.AppendLine($"{go.name}: {text.text.Replace('\n', ' ')}");
            var image = go.GetComponent<Image>();
            if (image != null && image.enabled && image.type == Image.Type.Filled)
                sb.AppendLine(string.Format(c, "{0}: {1:0.00}", go.name, image.fillAmount));
            var sprite = go.GetComponent<SpriteRenderer>();
            if (sprite != null && sprite.enabled && sprite.sprite != null)
                sb.AppendLine($"sprite {go.name}: {sprite.sprite.name}");
        }
        foreach (var (source, clip) in EngineHost.TakeSounds()) sb.AppendLine($"sound {source}: {clip}");
        if (EngineHost.QuitRequested) sb.AppendLine("quit");
        return sb.ToString();
    }

    /// <summary>Active in the hierarchy and under no CanvasGroup that is fully transparent.</summary>
    static bool Visible(GameObject go)
    {
        if (!go.activeInHierarchy) return false;
        for (var t = go.transform; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            if (group != null && group.alpha <= 0f) return false;
        }
        return true;
    }
}
