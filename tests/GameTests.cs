/*
 * Plays the scene the way a player does and checks what the player would see: the draw for the
 * first side, the bonuses, the role caps and confirmation, the countdown, selection and movement
 * markers, duels, both ways to win, the turn timer, the options, the time scale, restart, the
 * debug keys and the menu's trophies and tips. The constructor captures console output, resets
 * time and the random seed, builds the scene and keeps its GameLogic singleton. Each test then
 * drives the game through Start's Click, Press, Wait, Frame and Run, and sometimes sets piece
 * fields directly. At finds pieces by board cell, so after Place moves a piece, At returns it at
 * its new cell.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the scene with the start's builder and plays it as a player does: keys, buttons
/// and time through frames. After LeftControl, Red's back column holds shield, flag, shield and its
/// front column sword, spear, sword from the bottom row up; Blue mirrors it on columns 7 and 6.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Must be read again after Start.Load or Restart, because a new scene brings a new singleton,
    /// as the restart test checks with NotSame.
    /// </summary>
    GameLogic logic;
    /// <summary>
    /// Collects console lines such as "sound: ..." and "log: ...". A test clears its buffer just
    /// before an action so that the check sees only that action's output.
    /// </summary>
    StringWriter output = new StringWriter();

    public GameTests()
    {
        // Redirected before the scene is built, so output written while building is captured too.
        Console.SetOut(output);
        // Time settings are static and the wheel test changes them, so every test starts from
        // scale 1 and a 0.02 fixed step, the values the quit check expects back.
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;
        // A fixed seed makes the draw repeatable; with seed 1 the role tests can assert that Blue
        // picks the bonus first.
        UnityEngine.Random.InitState(1);
        Start.Load();
        logic = GameLogic.singleton;
    }

    GameIdentity At(int x, int y)
    {
        // Exact Vector3 equality finds only a piece resting on a whole cell; a piece still
        // animating, or one gone from Identities, gives null.
        return logic.Identities.Find(piece => piece.transform.position == new Vector3(x, y, 0));
    }

    static void Place(GameIdentity piece, int x, int y)
    {
        piece.transform.position = new Vector3(x, y, 0);
    }

    static GameObject Spawned(string name)
    {
        // FindLast returns the latest object of that name, so after a battle it picks that
        // battle's effect rather than an older one.
        return GameObject.all.FindLast(spawned => spawned.name == name);
    }

    static string Shown(GameIdentity piece)
    {
        // Array.Find gives null when no visual is active, and reading .name then throws, so a
        // piece is expected to show exactly one visual.
        return Array.Find(piece.Visual, visual => visual.activeSelf).name;
    }

    // Play and the draw, then bonus 2, then each side confirms the roles set on its pieces.
    void ConfirmBothSides()
    {
        Start.Click("Play");
        // The 1.5 s wait covers the draw that moves ChooseFist to SelectBonus.
        Start.Wait(1.5f);
        // Bonus2 adds no piece that needs a role, so the fallback roles are enough to confirm.
        Start.Click("Bonus2");
        for (int side = 0; side < 2; side++)
        {
            foreach (GameIdentity piece in logic.Identities)
            {
                // Only the side to move gets its roles. Return confirms and hands the turn over,
                // so the second pass fills the other side.
                if (piece.IsRed == logic.IsLeftPlayerTurn) piece.IdentityAbility = piece.FallBackAbility;
            }
            Start.Press(KeyCode.Return);
        }
    }

    [Fact]
    public void PlayNamesTheStartingSideAfterTheDraw()
    {
        Start.Click("Play");
        Assert.Equal(GamePhase.ChooseFist, logic.Phase);
        Start.Wait(1.5f);
        Assert.Equal(GamePhase.SelectBonus, logic.Phase);
        Assert.StartsWith(logic.IsLeftPlayerTurn ? "RED" : "BLUE", logic.StartText.text);
        Assert.True(logic.BonusOne.activeSelf && logic.BonusTwo.activeSelf);
    }

    [Fact]
    public void BonusOneAddsAUnitThatNeedsARoleAndBonusTwoAnExtraFirstMove()
    {
        Start.Click("Play");
        Start.Wait(1.5f);
        Start.Click("Bonus1");
        GameObject bonus = logic.IsLeftPlayerTurn ? logic.BonusRedUnit : logic.BonusBlueUnit;
        GameIdentity unit = bonus.GetComponent<GameIdentity>();
        Assert.True(bonus.activeSelf);
        Assert.Contains(unit, logic.Identities);
        foreach (GameIdentity piece in logic.Identities)
        {
            if (piece != unit) piece.IdentityAbility = piece.FallBackAbility;
        }
        // A frame lets the game check the roles again; the bonus unit still has none, so the
        // confirm label stays hidden.
        Start.Frame();
        Assert.False(logic.ConfirmAbilitiesLabel.activeSelf);
        // Setting selectedElement aims the Sword button at the bonus unit.
        logic.selectedElement = logic.Identities.IndexOf(unit);
        Start.Click("Sword");
        Assert.True(logic.ConfirmAbilitiesLabel.activeSelf);

        // A fresh scene and draw for the second half.
        Start.Load();
        logic = GameLogic.singleton;
        ConfirmBothSides();
        // 3.5 s runs the countdown to Selection: "2", "1" and "Start Match" a second apart, then
        // half a second more.
        Start.Wait(3.5f);
        bool starter = logic.IsLeftPlayerTurn;
        // Bonus2 gives the starter two moves: after the first step the turn stays, after the
        // second it passes. D steps Red right and A steps Blue left, towards the enemy.
        Start.Press(KeyCode.Return);
        Start.Press(starter ? KeyCode.D : KeyCode.A);
        Assert.Equal(starter, logic.IsLeftPlayerTurn);
        Start.Press(KeyCode.Return);
        Start.Press(starter ? KeyCode.D : KeyCode.A);
        Assert.NotEqual(starter, logic.IsLeftPlayerTurn);
    }

    [Fact]
    public void RolesKeepToTheCapsAndConfirmNeedsAllRolesAndOwnFlag()
    {
        Start.Click("Play");
        Start.Wait(1.5f);
        Start.Click("Bonus2");
        // With seed 1 Blue makes the bonus choice, so roles start on Blue.
        Assert.False(logic.IsLeftPlayerTurn);
        TeamHandler blue = logic.BlueTeam;
        // Blue's pieces from (6,2): S (6,1), S (6,0), D (7,0), W (7,1), W (7,2).
        Start.Click("Sword");
        Assert.Equal("3", blue.swordText.text);
        // S, S, D walk to (6,1), (6,0) and (7,0), and each gets a sword.
        foreach (KeyCode key in new[] { KeyCode.S, KeyCode.S, KeyCode.D })
        {
            Start.Press(key);
            Start.Click("Sword");
        }
        Assert.Equal("0", blue.swordText.text);
        Assert.Equal("SwordOff", blue.swordbutton.sprite.name);
        // W reaches (7,1). With no swords left, the click only plays the empty-button sound and
        // the piece keeps no role.
        Start.Press(KeyCode.W);
        output.GetStringBuilder().Clear();
        Start.Click("Sword");
        Assert.Contains("sound: EmptyButton", output.ToString());
        Assert.Equal(GameAbility.None, At(7, 1).IdentityAbility);
        Assert.Equal("0", blue.swordText.text);
        // W to (7,2), which takes a Shield.
        Start.Press(KeyCode.W);
        Start.Click("Shield");

        // Every Blue piece has a role but none is Blue's flag: Red's flag does not count.
        At(0, 1).IdentityAbility = GameAbility.Flag;
        // S back to (7,1); its Shield leaves 2, and every Blue piece now has a role, but none is
        // Blue's flag.
        Start.Press(KeyCode.S);
        Start.Click("Shield");
        Assert.Equal("2", blue.shieldText.text);
        Assert.False(logic.ConfirmAbilitiesLabel.activeSelf);
        // Flag replaces that piece's Shield, so the shield count goes back from 2 to 3, the flag
        // button turns off and confirming becomes possible.
        Start.Click("Flag");
        Assert.Equal("3", blue.shieldText.text);
        Assert.Equal("FlagOff", blue.flagbutton.sprite.name);
        Assert.True(logic.ConfirmAbilitiesLabel.activeSelf);

        // Confirming Blue hands role assignment to Red.
        Start.Press(KeyCode.Return);
        Assert.Equal(GamePhase.RoleAssignmentRED, logic.Phase);
        Assert.True(logic.IsLeftPlayerTurn);
        foreach (GameIdentity piece in logic.Identities)
        {
            if (piece.IsRed) piece.IdentityAbility = piece.FallBackAbility;
        }
        // Red confirms with its fallback roles, which starts the match.
        Start.Press(KeyCode.Return);
        Assert.Equal(GamePhase.StartMatch, logic.Phase);
        // Both flags begin with 2 life points and show some visual other than Flag until they are
        // revealed.
        foreach (GameIdentity flag in new[] { At(0, 1), At(7, 1) })
        {
            Assert.Equal(2, flag.LifePoints);
            Assert.NotEqual("Flag", Shown(flag));
        }
    }

    [Fact]
    public void CountDownShowsTwoOneThenStartsTheMatch()
    {
        ConfirmBothSides();
        Assert.Equal(GamePhase.StartMatch, logic.Phase);
        Assert.True(logic.CountDownText.gameObject.activeSelf);
        // 2 at 1 s, 1 at 2 s, "Start Match" at 3 s; half a second later the text hides and
        // Selection begins.
        foreach (string shown in new[] { "2", "1", "Start Match" })
        {
            Start.Wait(1f);
            Assert.Equal(shown, logic.CountDownText.text);
        }
        Start.Wait(0.5f);
        Assert.False(logic.CountDownText.gameObject.activeSelf);
        Assert.Equal(GamePhase.Selection, logic.Phase);
    }

    [Fact]
    public void SelectionFollowsTheKeysAndMarkersStopAtRowsFriendsAndEnemies()
    {
        // LeftControl skips to combat with the default layout and selects Red's front-top sword at
        // (1,2).
        Start.Press(KeyCode.LeftControl);
        Assert.Equal(At(1, 2), logic.Identities[logic.selectedElement]);
        // S, A, D, W move the selection by cell: (1,1), then (0,1), back to (1,1), then (1,2).
        Start.Press(KeyCode.S);
        Assert.Equal(At(1, 1), logic.Identities[logic.selectedElement]);
        Start.Press(KeyCode.A);
        Assert.Equal(At(0, 1), logic.Identities[logic.selectedElement]);
        Start.Press(KeyCode.D);
        Start.Press(KeyCode.W);
        GameIdentity piece = At(1, 2);
        Assert.Equal(piece, logic.Identities[logic.selectedElement]);

        // Blue's (6,2) piece is put right of the selection so that the right cell holds an enemy.
        Place(At(6, 2), 2, 2);
        Start.Press(KeyCode.Return);
        Assert.Equal(GamePhase.Movement, logic.Phase);
        Assert.Contains("log: 1", output.ToString());
        // Up is past the top row (y 2), while down (1,1) and left (0,2) hold friends, so only the
        // right marker shows, red because an enemy is there.
        Assert.False(piece.up.gameObject.activeSelf);
        Assert.False(piece.down.gameObject.activeSelf);
        Assert.False(piece.left.gameObject.activeSelf);
        Assert.True(piece.right.gameObject.activeSelf);
        Assert.True(piece.rightVisual.OnEnemy);
        Assert.Equal(Color.red, piece.rightVisual.render.color);
    }

    [Fact]
    public void StepMovesThePieceOnceItsAnimationEndsAndPassesTheTurn()
    {
        Start.Press(KeyCode.LeftControl);
        GameIdentity piece = At(1, 2);
        Start.Press(KeyCode.Return);
        // The turn passes at once while the piece is still animating; after a second of frames it
        // rests on (2,2).
        Start.Press(KeyCode.D);
        Assert.False(logic.IsLeftPlayerTurn);
        Assert.Equal(GamePhase.Selection, logic.Phase);
        Assert.NotEqual(new Vector3(2, 2, 0), piece.transform.position);
        Start.Wait(1f);
        Assert.Equal(new Vector3(2, 2, 0), piece.transform.position);
    }

    /// <summary>
    /// Each row gives the attacker's role, the defender's role, and the life points each should
    /// have left. Flags start at 2, so one hit leaves 1: Shield on Flag gives 1 and 1, while Spear
    /// on Spear gives 0 and 0.
    /// </summary>
    [Theory]
    [InlineData(GameAbility.Sword, GameAbility.Shield, 1, 0)]
    [InlineData(GameAbility.Spear, GameAbility.Sword, 1, 0)]
    [InlineData(GameAbility.Shield, GameAbility.Spear, 1, 0)]
    [InlineData(GameAbility.Sword, GameAbility.Spear, 0, 1)]
    [InlineData(GameAbility.Spear, GameAbility.Spear, 0, 0)]
    [InlineData(GameAbility.Shield, GameAbility.Flag, 1, 1)]
    [InlineData(GameAbility.Flag, GameAbility.Sword, 1, 1)]
    public void BattleFollowsTheDuelRules(GameAbility attack, GameAbility defend, float attackerLeft, float defenderLeft)
    {
        GameIdentity attacker = At(1, 2);
        GameIdentity defender = At(6, 2);
        // Set before LeftControl so that the skip to combat plays these roles.
        attacker.FallBackAbility = attack;
        defender.FallBackAbility = defend;
        // With the defender right of the attacker, D attacks instead of stepping.
        Place(defender, 2, 2);
        Start.Press(KeyCode.LeftControl);
        Start.Press(KeyCode.Return);
        Start.Press(KeyCode.D);
        Start.Wait(1f);

        Assert.Equal(attackerLeft, attacker.LifePoints);
        Assert.Equal(defenderLeft, defender.LifePoints);
        Assert.Equal(attackerLeft > 0, logic.Identities.Contains(attacker));
        Assert.Equal(defenderLeft > 0, logic.Identities.Contains(defender));
        // The attacker takes the defender's cell only when the defender dies; otherwise it stays
        // on (1,2).
        Vector3 end = defenderLeft == 0 ? new Vector3(2, 2, 0) : new Vector3(1, 2, 0);
        // Unity's bool operator is false for a destroyed object, so a dead attacker is not
        // checked.
        if (attacker) Assert.Equal(end, attacker.transform.position);
        // The death effect sits on the loser's cell, (1,2) or (2,2). When both die, the latest
        // effect is at (1,2).
        if (attackerLeft == 0 || defenderLeft == 0) Assert.Equal(new Vector3(attackerLeft == 0 ? 1 : 2, 2, 0), Spawned("DeathVFX").transform.position);
        foreach (GameIdentity flag in new[] { attacker, defender })
        {
            // A flag that survives a fight is revealed: it shows the Flag visual and its side's
            // reveal effect has spawned.
            if (flag && flag.IdentityAbility == GameAbility.Flag)
            {
                Assert.Equal("Flag", Shown(flag));
                Assert.NotNull(Spawned(flag.IsRed ? "RedFlagReveal" : "BlueFlagReveal"));
            }
        }
    }

    [Fact]
    public void DestroyingAFlagShowsTheOtherSidesWin()
    {
        Start.Press(KeyCode.LeftControl);
        // Blue's flag is brought next to Red's selected sword, and with 1 life point that one hit
        // destroys it.
        GameIdentity flag = At(7, 1);
        Place(flag, 2, 2);
        flag.LifePoints = 1;
        Start.Press(KeyCode.Return);
        Start.Press(KeyCode.D);
        Start.Wait(1.5f);
        // Passes through Unity's bool operator once the flag is destroyed.
        Assert.False(flag);
        Assert.Equal(GamePhase.EndGame, logic.Phase);
        Assert.True(logic.EndGamePanel.activeSelf);
        Assert.True(logic.redWinText.activeSelf);
        Assert.False(logic.blueWinText.activeSelf);
    }

    [Fact]
    public void FlagCrossingTheFarLineShowsItsOwnSidesWin()
    {
        Start.Press(KeyCode.LeftControl);
        // Red's sword moves out of the way to (3,0), and Red's flag goes to (7,2) on Blue's back
        // column.
        Place(At(1, 2), 3, 0);
        Place(At(0, 1), 7, 2);
        Start.Press(KeyCode.D);
        Start.Press(KeyCode.Return);
        // The flag's step right from column 7 crosses the far line, which wins for Red.
        Start.Press(KeyCode.D);
        Start.Wait(1.5f);
        Assert.Equal(GamePhase.EndGame, logic.Phase);
        Assert.True(logic.redWinText.activeSelf);
        Assert.False(logic.blueWinText.activeSelf);
    }

    [Fact]
    public void TurnTimerDrainsPassesTheTurnAndPausesWithTheOptions()
    {
        Start.Press(KeyCode.LeftControl);
        // At 0.5 the slider drops by about 0.5 in 1 s (within 0.02), and the next 1.1 s empties it
        // and passes the turn.
        logic.roundHandler.SetDifficulty(0.5f);
        // Only the slider of the side to move is active, so that is the one read.
        Slider shown = logic.roundHandler.blueSlider.gameObject.activeSelf ? logic.roundHandler.blueSlider : logic.roundHandler.redSlider;
        float before = shown.value;
        Start.Wait(1f);
        Assert.Equal(before - 0.5f, shown.value, 0.02f);
        Start.Wait(1.1f);
        Assert.False(logic.IsLeftPlayerTurn);

        // While the options are open the slider holds still for a second; closing them resumes the
        // drain.
        Start.Press(KeyCode.Escape);
        Assert.True(logic.optionPanel.activeSelf);
        shown = logic.roundHandler.blueSlider.gameObject.activeSelf ? logic.roundHandler.blueSlider : logic.roundHandler.redSlider;
        before = shown.value;
        Start.Wait(1f);
        Assert.Equal(before, shown.value);
        Start.Press(KeyCode.Escape);
        Assert.False(logic.optionPanel.activeSelf);
        Start.Wait(1f);
        Assert.True(shown.value < before);
    }

    [Fact]
    public void VolumeSliderSetsTheListenerVolume()
    {
        Start.Run("volume 0.3");
        Assert.Equal(0.3f, AudioListener.volume);
        // Sets the static volume back so that it doesn't carry into later tests.
        Start.Run("volume 1");
    }

    [Fact]
    public void WheelSetsTheTimeScaleAndQuittingRestoresIt()
    {
        TMPro.TextMeshProUGUI label = Spawned("TimeScale").GetComponent<TMPro.TextMeshProUGUI>();
        // One notch down lowers the scale by 0.1 to 0.9 and scales the fixed step with it: 0.02 ×
        // 0.9 = 0.018.
        Input.Scroll(-1);
        Start.Frame();
        Assert.Equal(0.9f, Time.timeScale, 0.001f);
        Assert.Equal(0.018f, Time.fixedDeltaTime, 0.0001f);
        Assert.Equal("Time Scale : 0.9", label.text);
        Input.Scroll(1);
        Start.Frame();
        Assert.Equal(1f, Time.timeScale, 0.001f);
        Assert.Equal("Time Scale : 1", label.text);
        Input.Scroll(-1);
        Start.Frame();
        // Quit restores 1 and 0.02 even after a notch down.
        Start.Click("Quit");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0.02f, Time.fixedDeltaTime);
    }

    [Fact]
    public void RestartBuildsAFreshSceneAtTheMainMenu()
    {
        Start.Press(KeyCode.LeftControl);
        Start.Click("Restart");
        Assert.NotSame(logic, GameLogic.singleton);
        logic = GameLogic.singleton;
        Assert.Equal(GamePhase.MainMenu, logic.Phase);
        Assert.True(logic.MainMenuGroup.activeSelf);
        // Six pieces per side, every role cleared.
        Assert.Equal(12, logic.Identities.Count);
        Assert.All(logic.Identities, piece => Assert.Equal(GameAbility.None, piece.IdentityAbility));
    }

    [Fact]
    public void DebugKeysSkipToCombatAndShowOrHideTheFlags()
    {
        // Like LeftControl, but Blue moves first, from its piece at (6,2), and every piece plays
        // its fallback role.
        Start.Press(KeyCode.RightControl);
        Assert.Equal(GamePhase.Selection, logic.Phase);
        Assert.False(logic.IsLeftPlayerTurn);
        Assert.Equal(At(6, 2), logic.Identities[logic.selectedElement]);
        Assert.All(logic.Identities, piece => Assert.Equal(piece.FallBackAbility, piece.IdentityAbility));
        GameIdentity flag = At(7, 1);
        Assert.Equal(2, flag.LifePoints);
        Assert.NotEqual("Flag", Shown(flag));
        // R shows the flags and H hides them again.
        Start.Press(KeyCode.R);
        Assert.Equal("Flag", Shown(flag));
        Start.Press(KeyCode.H);
        Assert.NotEqual("Flag", Shown(flag));
    }

    [Fact]
    public void TrophiesWrapAroundAndShowOnlyTheChosenOne()
    {
        // The showcase is the menu's third child. Prev from the first trophy wraps to the last,
        // and Next wraps back to the first.
        Transform showcase = logic.MainMenuGroup.transform.GetChild(2);
        Start.Click("TrophyPrev");
        Assert.Equal(new[] { false, false, true }, Array.ConvertAll(new[] { 0, 1, 2 }, i => showcase.GetChild(i).gameObject.activeSelf));
        Start.Click("TrophyNext");
        Assert.Equal(new[] { true, false, false }, Array.ConvertAll(new[] { 0, 1, 2 }, i => showcase.GetChild(i).gameObject.activeSelf));
    }

    [Fact]
    public void TipsStartWithTheFirstAndChangeEveryTenSeconds()
    {
        TooltipSystem tips = logic.MainMenuGroup.transform.GetChild(1).GetComponent<TooltipSystem>();
        Assert.Equal(tips.tooltips[0], tips.tipText.text);
        // A seed that draws another tip than the first.
        UnityEngine.Random.InitState(2);
        // The first change comes after ten seconds, and this seed draws a different tip.
        Start.Wait(10f);
        Assert.NotEqual(tips.tooltips[0], tips.tipText.text);
        Assert.Contains(tips.tipText.text, tips.tooltips);
    }
}
