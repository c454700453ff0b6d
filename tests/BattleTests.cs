/*
 * Plays whole battles through the example's BattleScene and BattleCommands and checks the texts,
 * log lines and objects a player would see. A test builds a scene with an optional loadout of
 * ability names, advances frames with Battle, Frames or Settle, then issues commands such as
 * "light", "heavy", "block", "miss", "pause", "hover" or "pick 2" through Run. The seed that
 * SceneTest sets keeps the dragon's intents light unless a test reseeds. Most expected numbers
 * come from the dragon's 100 health, its 25 damage and a heavy hit of 45.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>One test a battle job, through the example's scene and commands as a player plays.</summary>
public class BattleTests : SceneTest
{
    [Fact]
    public void BattleStartsWithTheLoadoutBoostsOnThePlayersTurn()
    {
        var scene = BattleScene.Build("Когти");
        // Twenty frames are enough for a stat text to finish counting, as
        // StatTextsCountToTheNewValueWithinTheAnimationTime shows, so 25 frames leave the texts
        // settled.
        Frames(new BattleCommands(scene), 25);

        Assert.NotNull(scene.Player.GetComponent<ClawsAbility>());
        // Claws raises the shown damage to 28; without a loadout a light attack takes 25, as the
        // next test shows.
        Assert.Equal("28", scene.PlayerDamage.text);
        Assert.Equal("25", scene.DragonDamage.text);
        Assert.True(scene.Turns.IsPlayerTurn);
    }

    [Fact]
    public void AttacksHitTheDragonAndAMissKeepsTheTurn()
    {
        var (scene, play) = Battle();

        // A miss is logged and does not end the player's turn, so the light attack that follows is
        // still the player's.
        play.Run("miss");
        Assert.Contains("Мимо.", Log);
        Assert.Equal("100", scene.DragonHealth.text);
        Assert.DoesNotContain("[Игрок] завершил ход.", Log);

        play.Run("light");
        Assert.Equal("75", scene.DragonHealth.text);
        play.Run("heavy");
        // 75 - 45 = 30.
        Assert.Equal("30", scene.DragonHealth.text);
    }

    [Theory]
    [InlineData(new string[0], "88")] // 25 * 0.5 = 12.5, rounded to even: 12
    [InlineData(new[] { "Когти" }, "82")] // mitigation 0.3: 25 * 0.7 = 17.5, rounded to even: 18
    public void BlockEndsTheTurnAndCutsTheDragonsHit(string[] loadout, string health)
    {
        var (scene, play) = Battle(loadout);
        play.Run("block");
        Assert.Contains("[Игрок] завершил ход.", Log);
        // 100 - 12 = 88 with no loadout, and 100 - 18 = 82 with Claws.
        Assert.Equal(health, scene.PlayerHealth.text);
    }

    [Fact]
    public void BlockOnTheFrameOfAnAttacksReleaseIsTheTurnsOnlyAction()
    {
        var (scene, play) = Battle();
        Engine.MoveMouse(BattleScene.DragonPoint);
        Engine.MouseDown(0);
        play.Frame();
        // Button 1 goes down on the same frame that button 0 is released, so the release and the
        // block land together; the dragon at 100 and the player at 88 show that only the block
        // took effect.
        Engine.MouseDown(1);
        Engine.MouseUp(0);
        play.Frame();
        play.Settle();
        Assert.Equal("100", scene.DragonHealth.text);
        Assert.Equal("88", scene.PlayerHealth.text);
    }

    [Fact]
    public void DragonHitsWithTheIntentDrawnAtTheRoundStart()
    {
        Random.InitState(3); // intents: light, then heavy
        var (scene, play) = Battle();
        Assert.Equal(Enemy.IntentType.LightAttack, scene.Dragon.CurrentIntent);

        Engine.MoveMouse(BattleScene.DragonPoint);
        Engine.MouseDown(0);
        play.Frame();
        Engine.MouseUp(0);
        Frames(play, 45);
        Assert.Equal(100, scene.Player.Health); // the dragon waits its delay of a second
        play.Settle();
        // The light intent drawn first hits for 25: 100 - 25 = 75.
        Assert.Equal("75", scene.PlayerHealth.text);
        Assert.Equal(Enemy.IntentType.HeavyAttack, scene.Dragon.CurrentIntent);

        play.Run("light");
        // The heavy intent then hits for 45: 75 - 45 = 30, and the animator shows the heavy attack
        // state.
        Assert.Equal("30", scene.PlayerHealth.text);
        Assert.Equal("strong_attack", scene.DragonAnimator.CurrentState);
    }

    [Fact]
    public void ScalesCutIncomingDamageBeforeTheBlock()
    {
        // Both names go into one loadout, so Scales and Claws stack.
        var (scene, play) = Battle("Когти", "Весы");
        play.Run("block");
        Assert.Equal("85", scene.PlayerHealth.text); // 25 * 0.9 = 22.5 -> 22, then 22 * 0.7 = 15.4 -> 15
    }

    [Fact]
    public void VampirismHealsATenthOfTheDamageDealtUpToTheMaximumAndNotTheDead()
    {
        var (scene, play) = Battle("Вампиризм");

        play.Run("light");
        // A tenth of 25 is 2.5, which rounds to 2, but health already at 100 stays at 100.
        Assert.Contains("[Игрок] исцелен на 2. Текущее здоровье: 100", Log);
        Assert.Equal("75", scene.PlayerHealth.text);

        play.Run("heavy"); // heals 4 of 45, then the dragon, its rage lowered, hits for 20
        Assert.Equal("59", scene.PlayerHealth.text);

        scene.Player.TakeDamage(100);
        scene.Player.DealDamage(scene.Dragon, 45);
        // A dead player heals nothing even when it deals damage.
        Assert.Equal(0, scene.Player.Health);
    }

    [Fact]
    public void BlockRaisesRageAndAttackLowersItWithinItsBounds()
    {
        var (scene, play) = Battle();
        play.Run("block");
        Assert.Equal("30", scene.DragonDamage.text);
        // One step of rage adds 5 damage and 0.08 scale: 25 to 30 and 1.0 to 1.08.
        Assert.Equal(1.08f, scene.Dragon.transform.localScale.x, 5);

        play.Run("light");
        Assert.Equal("25", scene.DragonDamage.text);
        Assert.Equal(1f, scene.Dragon.transform.localScale.x, 5);

        var rage = scene.Dragon.GetComponent<EnemyRage>();
        for (int i = 0; i < 5; i++) { rage.IncreasingRage(); }
        // The raises wait until ApplyPendingRage is called. Five steps would reach 50, but the
        // text stops at 40, which is the upper bound.
        rage.ApplyPendingRage();
        play.Settle();
        Assert.Equal("40", scene.DragonDamage.text);
        for (int i = 0; i < 10; i++) { rage.ReducingRage(); }
        rage.ApplyPendingRage();
        play.Settle();
        Assert.Equal("10", scene.DragonDamage.text);
        // Ten steps down stop at 10, three steps below 25, so the scale is 1 - 3 * 0.08 = 0.76.
        Assert.Equal(0.76f, scene.Dragon.transform.localScale.x, 5);
    }

    [Fact]
    public void DragonAtZeroIsAVictoryAndShowsTheRewards()
    {
        var (scene, play) = Battle();
        // Three heavy hits of 45 make 135, more than the dragon's 100, and the player outlasts the
        // counter-hits.
        for (int i = 0; i < 3; i++) { play.Run("heavy"); }

        Assert.Contains("<color=yellow>ПОБЕДА!</color>", Log);
        Assert.True(scene.Dragon == null);
        // Every combatant still alive afterwards belongs to the player.
        Assert.All(scene.Turns.AliveCombatants, fighter => Assert.True(fighter.IsPlayerControlled));
        Assert.True(scene.RewardScreen.activeSelf);
    }

    [Fact]
    public void PlayerAtZeroIsADefeat()
    {
        var (scene, play) = Battle();
        // Only 20 health is left, so the dragon's counter-hit of 25 after the light attack ends
        // the player.
        scene.Player.TakeDamage(80);
        play.Run("light");

        Assert.Contains("<color=yellow>ПОРАЖЕНИЕ!</color>", Log);
        Assert.True(scene.Player == null);
    }

    [Fact]
    public void PauseStopsTheDragonUntilResumed()
    {
        var (scene, play) = Battle();
        play.Run("pause");
        Assert.True(scene.PauseCanvas.activeSelf);
        // Pausing stops time by setting timeScale to 0.
        Assert.Equal(0f, Time.timeScale);

        play.Run("block");
        // While the game is paused the dragon does not answer the block, so health stays at 100.
        Assert.Equal("100", scene.PlayerHealth.text);

        play.Run("pause");
        Assert.False(scene.PauseCanvas.activeSelf);
        // After the pause is lifted the dragon's hit lands, cut by the block: 100 - 12 = 88.
        Assert.Equal("88", scene.PlayerHealth.text);
    }

    [Fact]
    public void StatTextsCountToTheNewValueWithinTheAnimationTime()
    {
        var scene = BattleScene.Build();
        var play = new BattleCommands(scene);
        Frames(play, 5);
        // After 5 frames the text is partway through counting up from below.
        Assert.InRange(int.Parse(scene.DragonHealth.text), 1, 99);
        Frames(play, 15);
        Assert.Equal("100", scene.DragonHealth.text);

        scene.Dragon.TakeDamage(30);
        Frames(play, 5);
        // The count runs down from 100 toward 70, so after 5 frames the text lies strictly between
        // the two.
        Assert.InRange(int.Parse(scene.DragonHealth.text), 71, 99);
        Frames(play, 15);
        Assert.Equal("70", scene.DragonHealth.text);
    }

    [Fact]
    public void HoverMarksBothAnimatorsUntilThePointerLeaves()
    {
        var (scene, play) = Battle();
        // Hovering sets the isHovered bool on both the dragon's and the player's animator.
        play.Run("hover");
        Assert.True(scene.DragonAnimator.GetBool("isHovered"));
        Assert.True(scene.PlayerAnimator.GetBool("isHovered"));

        play.Run("away");
        Assert.False(scene.DragonAnimator.GetBool("isHovered"));
        Assert.False(scene.PlayerAnimator.GetBool("isHovered"));
    }

    [Fact]
    public void PickedRewardIsUnlockedOnceAndTheScreenHides()
    {
        var (scene, play) = Battle();
        for (int i = 0; i < 3; i++) { play.Run("heavy"); }
        var offered = scene.CardNames.Select(name => name.text).ToList();
        // The cards offer every ability in the database; the lists are sorted first because the
        // cards may come in any order.
        Assert.Equal(scene.Database.allAbilities.Select(a => a.displayName).OrderBy(n => n), offered.OrderBy(n => n));

        play.Run("pick 2");
        // A second pick of the same card adds nothing, and the screen is hidden after the first.
        play.Run("pick 2");
        Assert.Equal(new[] { offered[1] }, scene.Inventory.unlockedAbilities.Select(a => a.displayName));
        Assert.False(scene.RewardScreen.activeSelf);
    }
}
