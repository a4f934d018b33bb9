// The game's main scene (what Main.unity holds), built as code, and the controls that its taps reach.
// Art and sounds are blank placeholders.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class MainScene
{
    // Each control that a tap reaches while it is shown, and what it calls.
    public static Dictionary<string, (GameObject control, Action call)> taps;

    /// <summary>
    /// Runs inside PlayerLoop.Step's scene load, before that Step's Awake and Start pass, so every
    /// field set here is in place when the behaviours first run.
    /// </summary>
    public static void Build()
    {
        var main = new GameObject("GameController");
        var ui = main.AddComponent<GameUI>();
        // True starts a control active; the false ones stay inactive, so Tap ignores them and View
        // leaves them out until something activates them.
        ui.scoreText = Control<Text>("Score", true);
        ui.bestScoreText = Control<Text>("Best", true);
        ui.shareText = Control<Text>("Share", false);
        ui.gameOverText = Control<Text>("GameOver", false);
        ui.reviveText = Control<Text>("Revive", false);
        ui.restartText = Control<Text>("Restart", false);
        ui.rateText = Control<Text>("Rate", false);
        ui.background = Control<Image>("Background", false);
        ui.sfxToggle = Control<Toggle>("Sound", true);
        ui.adRemoveButton = Control<Button>("RemoveAds", true);
        var restore = Control<Button>("Restore", true);
        ui.shareText.text = "Share";
        ui.reviveText.text = "Revive";
        ui.restartText.text = "Restart";
        ui.rateText.text = "Rate";

        var game = main.AddComponent<GameController>();
        var purchaser = main.AddComponent<Purchaser>();
        game.maxBarCount = 5;
        game.distanceBetweenBars = 3;
        game.planeBackground = new GameObject("Plane");
        game.planeBackground.AddComponent<Renderer>();
        game.backgroundParticles = new GameObject("Particles").AddComponent<ParticleSystem>();

        // Prefabs are not live, so Find, physics and the frame loop skip them; Instantiate's
        // copies drop isPrefab and join the scene.
        game.ballPrefab = Prefab("Ball", 0.5f);
        game.ballPrefab.AddComponent<Rigidbody2D>();
        game.ballPrefab.AddComponent<Ball>();
        new GameObject("Fade").AddComponent<ParticleSystem>().transform.SetParent(game.ballPrefab.transform);
        game.barPrefab = Prefab("Bar", 4);
        // EnemyBar is a separate root, not Bar's child, so a copy of Bar keeps enemyBarPrefab
        // pointing at this prefab.
        game.barPrefab.AddComponent<Bar>().enemyBarPrefab = Prefab("EnemyBar", 1).transform;

        var audio = new GameObject("AudioManager").AddComponent<AudioManager>();
        audio.sounds = new[] { new Sound { name = "Scored", clip = new AudioClip { name = "Scored" }, volume = 1, pitch = 1 } };

        var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        // With orthographic size 5, aspect 9/16 gives a view 5.625 wide and 10 high: viewport x 1
        // lies 2.8125 to the right of the camera.
        camera.aspect = 9f / 16;
        camera.transform.position = new Vector3(0, 0, -10);
        camera.gameObject.AddComponent<SmoothCameraFollow>().cameraOffsetY = 2;

        // Keys are matched case-sensitively against the word after tap; the sound entry flips the
        // toggle and gives game.Sfx that same new value.
        taps = new Dictionary<string, (GameObject, Action)>
        {
            ["revive"] = (ui.reviveText.gameObject, game.OnRevive),
            ["restart"] = (ui.restartText.gameObject, game.BackToHome),
            ["rate"] = (ui.rateText.gameObject, game.RateAndReview),
            ["share"] = (ui.shareText.gameObject, game.Share),
            ["removeads"] = (ui.adRemoveButton.gameObject, purchaser.BuyAdRemove),
            ["restore"] = (restore.gameObject, purchaser.RestorePurchases),
            ["sound"] = (ui.sfxToggle.gameObject, () => game.Sfx = ui.sfxToggle.isOn = !ui.sfxToggle.isOn),
        };
    }

    /// <summary>
    /// Needs Build first, as taps is null before it; an unknown name or an inactive control, itself
    /// or through a parent, only prints a line.
    /// </summary>
    public static void Tap(string name)
    {
        if (taps.TryGetValue(name, out var tap) && tap.control.activeInHierarchy)
            tap.call();
        else
            Console.WriteLine("nothing to tap: " + name);
    }

    static T Control<T>(string name, bool shown) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(shown);
        return go.AddComponent<T>();
    }

    // A box of the given width with a renderer and a collider, kept out of the scene.
    static GameObject Prefab(string name, float width)
    {
        var go = new GameObject(name) { isPrefab = true };
        // Height is the width for the ball, else 0.4, and the collider's box is this scale: Bar is
        // 4 by 0.4, reaching 2 either side of its x.
        go.transform.localScale = new Vector3(width, name == "Ball" ? width : 0.4f, 1);
        go.AddComponent<Renderer>();
        go.AddComponent<Collider2D>();
        return go;
    }
}
