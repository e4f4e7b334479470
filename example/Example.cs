/*
 * Unity's part, done by hand: the build list, and the typed commands that press keys, move the
 * mouse, click buttons, type into fields and run frames. Everything else happens in the scripts.
 */
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Example
{
    public const float FrameTime = 1f / 60f;

    /// <summary>Starts the player afresh: the build list, then build index 0 as Unity loads it.</summary>
    public static void Boot()
    {
        Engine.Reset();
        SceneManager.SetBuildList(
            ("MainMenu", Scenes.MainMenu), ("Game", Scenes.Game), ("Stage2", Scenes.Stage2),
            ("GameModes", Scenes.GameModes), ("MazeMenu", Scenes.MazeMenu), ("MazeGame", Scenes.MazeGame),
            ("MazeGameAStar", Scenes.MazeGameAStar), ("MazeWalk", Scenes.MazeWalk),
            ("Pathfinding", Scenes.Pathfinding), ("Agents", Scenes.Agents));
        SceneManager.sceneLoaded += (scene, mode) => Debug.Log($"Scene {scene.name} loaded");
        SceneManager.LoadScene(0);
        LoadFrames();
    }

    // The frame at whose end a load takes effect, and the scene's first frame, which starts it.
    private static void LoadFrames()
    {
        Engine.Frame(FrameTime);
        Engine.Frame(FrameTime);
    }

    /// <summary>Runs one typed command.</summary>
    public static void Run(string line)
    {
        string[] words = line.Trim().Split(' ', 3);
        string rest = words.Length > 1 ? string.Join(" ", words.Skip(1)) : "";
        switch (words[0])
        {
            case "scene":
                SceneManager.LoadScene(rest);
                LoadFrames();
                break;
            case "key":
                Input.SetKey(words[1], words[2] == "down");
                break;
            case "mouse":
                Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]));
                break;
            case "click":
                Click(rest);
                break;
            case "type":
                // The text is kept as typed, spaces and all.
                Type(words[1], line.TrimStart().Split(' ', 3).ElementAtOrDefault(2) ?? "");
                break;
            case "wait":
                for (int frames = (int)Math.Round(Number(words[1]) / FrameTime); frames > 0 && !Engine.quitRequested; frames--)
                    Engine.Frame(FrameTime);
                break;
            case "show":
                Show(rest);
                break;
            case "":
                break;
            default:
                Debug.LogWarning($"Unknown command: {line}");
                break;
        }
    }

    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    // Like a person: only a shown button that can be pressed.
    private static void Click(string name)
    {
        Button button = GameObject.Find(name)?.GetComponent<Button>();
        if (button == null || !button.isActiveAndEnabled) Debug.Log($"No button {name} is shown");
        else if (!button.interactable) Debug.Log($"{name} cannot be pressed");
        else
        {
            Debug.Log($"Clicked {name}");
            Handle(button.onClick.Invoke);
        }
    }

    private static void Type(string name, string text)
    {
        TMP_InputField field = GameObject.Find(name)?.GetComponent<TMP_InputField>();
        if (field == null) Debug.Log($"No input field {name} is shown");
        else
        {
            Debug.Log($"Typed '{text}' into {name}");
            Handle(() => field.text = text);
        }
    }

    // As in Unity, an exception in a listener is logged and the player goes on.
    private static void Handle(Action action)
    {
        try { action(); }
        catch (Exception e) { Debug.LogException(e); }
    }

    /// <summary>Lists the active objects whose name holds the text, with what a person would see.</summary>
    private static void Show(string text)
    {
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name.Contains(text)))
        {
            GameObject go = t.gameObject;
            var seen = new[]
            {
                go.GetComponent<Text>() is Text label ? $"text '{label.text}'" : null,
                go.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI tmp ? $"text '{tmp.text}'" : null,
                go.GetComponent<TMP_InputField>() is TMP_InputField field ? $"field '{field.text}'" : null,
                go.GetComponent<Image>() is Image image ? $"image {image.sprite?.name} fill {image.fillAmount:0.##}" : null,
                go.GetComponent<Button>() is Button button ? (button.interactable ? "button" : "button (disabled)") : null,
                go.GetComponent<CanvasGroup>() is CanvasGroup group ? $"alpha {group.alpha:0.##}" : null,
                go.GetComponent<Animator>() is Animator animator && animator.currentState != "" ? $"animator {animator.currentState}" : null,
                go.GetComponent<AudioSource>() is AudioSource audio && audio.playing.Any() ? $"playing {string.Join(", ", audio.playing.Select(c => c.name))}" : null,
            };
            Debug.Log($"{go.name} {t.position}{string.Concat(seen.Where(s => s != null).Select(s => "; " + s))}");
        }
    }
}
