using UnityEngine;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the scene with the start's builder and plays it as a player does: keys, buttons
/// and time through frames.
/// </summary>
public class GameTests
{
    GameLogic logic;

    public GameTests()
    {
        Time.timeScale = 1f;
        Random.InitState(1);
        Start.Load();
        logic = GameLogic.singleton;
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
}
