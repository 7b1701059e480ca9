/*
 * Opens the challenge list screen and checks that it builds one LevelCell per level up to world
 * entry 1's levelUpperBound, and that pressing a locked cell leaves the list as the current
 * screen.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ChallengeScreenTests : ServerTest
    {
        [Fact]
        public void TheLevelListShowsACellPerLevelAndALockedOneDoesNotStart()
        {
            MainScene.Load(false);
            RunUntil(() => LevelManager.Instance.GetLevelSettings(false) != null && LevelManager.Instance.GetWorldSettings() != null);
            ChallengeScreen list = (ChallengeScreen)DravoviaScreenManager.ReplaceScreen(ScreenID.CHALLENGES_SCREEN);
            // Two frames pass so the list has created its cells.
            Engine.Frames(2);
            LevelCell[] cells = list.GetComponentsInChildren<LevelCell>();
            Assert.Equal(LevelManager.Instance.GetWorldSettings()[1].levelUpperBound, cells.Length);

            // Without the cup bought, the list's levels stay locked.
            Assert.True(cells[0].GetLocked());
            cells[0].OnPress();
            Assert.Same(list, global::UI.ScreenManager.Instance.GetCurrentScreen());
        }
    }
}
