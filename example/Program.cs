// The start: plays the main scene as Unity's player would, one frame at a time, with the player's
// input read from standard input, one command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

Host.Launch();
Console.WriteLine(Host.View());
// Reads to the end of input; blank lines are skipped, since Run would index an empty word array
// and throw.
for (string line; (line = Console.ReadLine()) != null; )
{
    if (line.Trim() != "")
        Console.WriteLine(Host.Run(line));
}

public static class Host
{
    public static void Launch()
    {
        // LoadScene only marks scene 0 as pending; this Step builds it and runs its first frame,
        // so the first view shows a running scene.
        SceneManager.scenesInBuild = new List<Action> { MainScene.Build };
        SceneManager.LoadScene(0);
        PlayerLoop.Step();
    }

    // wait N, drag DX, back or tap NAME; then what the screen shows.
    public static string Run(string command)
    {
        // Runs of spaces collapse and extra words are ignored; a missing argument becomes empty,
        // so wait or drag without a number throws FormatException.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "wait":
                // Each frame is 0.02 s of game time, so wait 50 is one second; zero or less runs
                // no frame.
                for (int i = int.Parse(arg); i > 0; i--)
                    PlayerLoop.Step();
                break;
            case "drag":
                // The touch lasts this one frame, as Step clears Input at its end; the invariant
                // culture always reads a dot as the decimal point.
                Input.touches = new[] { new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(float.Parse(arg, CultureInfo.InvariantCulture), 0) } };
                PlayerLoop.Step();
                break;
            case "back":
                Input.keysDown.Add(KeyCode.Escape);
                PlayerLoop.Step();
                break;
            case "tap":
                // The handler runs at once, outside any frame; the Step after it lets what it
                // queued, such as a Destroy, land before the view.
                MainScene.Tap(arg);
                PlayerLoop.Step();
                break;
            default:
                return "commands: wait N, drag DX, back, tap NAME (" + string.Join(", ", MainScene.taps.Keys) + ")";
        }
        return View();
    }

    // One line: the score, the ball, the next bar, its twin and their red segments, and each shown control.
    public static string View()
    {
        GameController game = GameController.Instance;
        GameUI ui = game.GameUI;
        var parts = new List<string> { "score " + game.GameScore };
        GameObject ball = GameObject.Find("Ball");
        if (ball)
            parts.Add(string.Format(CultureInfo.InvariantCulture, "ball ({0:0.00}, {1:0.00}){2}", ball.transform.position.x, ball.transform.position.y, ball.GetComponent<Renderer>().enabled ? "" : " hidden"));
        // Looks for the bar numbered one past the score and its twin, as Bar3 and Bar3_dup at
        // score 2; a missing one is left out.
        foreach (string name in new[] { "Bar" + (game.GameScore + 1), "Bar" + (game.GameScore + 1) + "_dup" })
        {
            GameObject bar = GameObject.Find(name);
            if (bar)
                parts.Add(name + " " + Span(bar) + string.Concat(bar.GetComponentsInChildren<Collider2D>().Skip(1).Select(red => " red " + Span(red.gameObject))));
        }
        foreach (Text text in new[] { ui.bestScoreText, ui.gameOverText, ui.shareText, ui.restartText, ui.rateText })
        {
            if (text.gameObject.activeInHierarchy)
                parts.Add(text.text);
        }
        if (ui.reviveText.gameObject.activeInHierarchy)
            parts.Add("Revive (" + (ui.reviveText.color.Equals(Color.white) ? "white" : "grey") + ")");
        if (ui.background.gameObject.activeInHierarchy)
            parts.Add("[background]");
        if (ui.sfxToggle.gameObject.activeInHierarchy)
            parts.Add("[sound " + (ui.sfxToggle.isOn ? "on" : "off") + "]");
        // Only controls with a Button are listed, which among the taps means removeads and
        // restore.
        foreach (var (name, tap) in MainScene.taps.Where(t => t.Value.control.activeInHierarchy && t.Value.control.GetComponent<Button>() != null))
            parts.Add("[" + name + "]");
        if (BannerView.shown > 0)
            parts.Add("[banner]");
        return string.Join(" | ", parts);
    }

    static string Span(GameObject g)
    {
        Bounds b = g.GetComponent<Collider2D>().bounds;
        return string.Format(CultureInfo.InvariantCulture, "{0:0.00}..{1:0.00} y {2:0.00}", b.min.x, b.max.x, b.center.y);
    }
}
