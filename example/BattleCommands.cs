// Turns typed commands into the stand-in engine's mouse and keyboard, runs the frames that follow
// and tells what the screen would show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DG.Tweening;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;

public class BattleCommands
{
    public const string Help = "Commands: light, heavy, miss, block, pause, hover, away, pick N";
    public const float FrameTime = 0.02f;
    const float HeavyHold = 0.5f, MostWait = 5f;

    readonly BattleScene scene;
    bool rewardsShown;

    public BattleCommands(BattleScene scene) { this.scene = scene; }

    public bool Over => scene.Player == null || scene.Dragon == null;
    /// <summary>The reward screen was shown and a card picked on it.</summary>
    public bool Picked => rewardsShown && !scene.RewardScreen.activeSelf;

    /// <summary>Acts on one command; false when there is no such command.</summary>
    public bool Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "light": Click(0, BattleScene.DragonPoint, 0f); break;
            case "heavy": Click(0, BattleScene.DragonPoint, HeavyHold); break;
            case "miss": Click(0, BattleScene.EmptyPoint, 0f); break;
            case "block": Click(1, Input.mousePosition, 0f); break;
            case "pause": Engine.Press(KeyCode.Escape); Frame(); break;
            case "hover": Engine.MoveMouse(BattleScene.DragonPoint); Frame(); break;
            case "away": Engine.MoveMouse(BattleScene.EmptyPoint); Frame(); break;
            case "pick" when words.Length == 2 && int.TryParse(words[1], out int card) && card >= 1 && card <= scene.CardButtons.Length:
                scene.CardButtons[card - 1].OnPointerClick(new PointerEventData());
                Frame();
                break;
            default: return false;
        }
        Settle();
        return true;
    }

    /// <summary>Frames until it is the player's turn and the animations are done, the battle is
    /// over, or a few seconds have passed; a won battle then shows the reward screen.</summary>
    public void Settle()
    {
        for (float waited = 0f; waited < MostWait; waited += FrameTime)
        {
            if ((scene.Turns.IsPlayerTurn || Over) && DOTween.TotalPlayingTweens() == 0) { break; }
            Frame();
        }
        if (scene.Dragon == null && !rewardsShown)
        {
            rewardsShown = true;
            scene.RewardScreen.SetActive(true);
            Frame();
        }
    }

    public void Frame() => Engine.Frame(FrameTime);

    /// <summary>The four stat texts, the dragon's scale, the animators, the pause canvas and the cards.</summary>
    public string Status()
    {
        var parts = new List<string>
        {
            $"player hp {scene.PlayerHealth.text} dmg {scene.PlayerDamage.text}",
            $"dragon hp {scene.DragonHealth.text} dmg {scene.DragonDamage.text} scale " +
                (scene.Dragon == null ? "-" : scene.Dragon.transform.localScale.x.ToString("0.00", CultureInfo.InvariantCulture)),
            Shown("player", scene.PlayerAnimator),
            Shown("dragon", scene.DragonAnimator),
        };
        if (scene.PauseCanvas.activeSelf) { parts.Add("PAUSED"); }
        if (scene.RewardScreen.activeSelf) { parts.Add("cards: " + string.Join(", ", scene.CardNames.Select(name => name.text))); }
        return string.Join(" | ", parts);
    }

    static string Shown(string who, Animator animator) => animator == null ? $"{who} gone" :
        $"{who} {animator.CurrentState ?? "idle"} hovered={animator.GetBool("isHovered")} defending={animator.GetBool("isDefending")}";

    void Click(int button, Vector3 at, float hold)
    {
        Engine.MoveMouse(at);
        Engine.MouseDown(button);
        Frame();
        for (float held = FrameTime; held < hold; held += FrameTime) { Frame(); }
        Engine.MouseUp(button);
        Frame();
    }
}
