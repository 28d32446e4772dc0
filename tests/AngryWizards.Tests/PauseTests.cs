/*
 * Drives whole games through the virtual pads to check pausing and the menus that come after it: a
 * pad's Start pauses and records that pad, A on the pause menu's first entry resumes, the entry
 * below it drops that pad's wizard out, and a game over's first entry restarts level 1. Each
 * script yields its waits to GameRun, which resumes the script once the wait is over. An assert
 * placed after a Tap therefore sees the game eight frames after the press.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

namespace Angry_Wizards.Tests
{
    public class PauseTests
    {
        /// <summary>
        /// Taps Start on the pad and, eight frames later, checks that the game is paused with that
        /// pad kept in playerIndex, then waits until the pause screen takes input.
        /// </summary>
        static IEnumerable<object> Pause(GameRun run, int pad)
        {
            yield return run.Tap(pad, GameRun.Start);
            Assert.True(Game1.paused);
            Assert.Equal(pad, Game1.screenManager.playerIndex);
            yield return GameRun.Shown(Screens.GamePause);
        }

        [Fact]
        public void StartPausesAndContinueResumes()
        {
            GameRun.Play(Script);

            IEnumerable<object> Script(GameRun run)
            {
                foreach (object step in run.Play("FireWizard", "IceWizard"))
                    yield return step;
                foreach (object step in Pause(run, 1))
                    yield return step;
                // Pad 0's left stick stays pushed right from here on, since Axis never recentres
                // it; while the game is paused, the wizard must not move.
                Vector2 position = Game1.players[0].Position;
                yield return run.Axis(0, GameRun.LeftX, 32000);
                yield return 20;
                Assert.Equal(position, Game1.players[0].Position);

                // Pad 1 paused the game, and A from pad 1 on the first entry resumes it; the
                // stick, still held, then carries wizard 0 to the right.
                yield return run.Tap(1, GameRun.A);
                Assert.False(Game1.paused);
                yield return 20;
                Assert.True(Game1.players[0].Position.X > position.X);
                Assert.False(GameRun.Screen(Screens.GamePause).Active);
            }
        }

        [Fact]
        public void DropOutLeavesTheOthersPlayingAndTheLastOneReturnsToTheMenu()
        {
            GameRun.Play(Script);

            IEnumerable<object> Script(GameRun run)
            {
                foreach (object step in run.Play("FireWizard", "IceWizard"))
                    yield return step;
                // Kept from before the drop-out, so the asserts below can see this level's own
                // player list shrink, not only Game1.players.
                Level level = Game1.players[0].Level;
                foreach (object step in Pause(run, 1))
                    yield return step;
                // Down then A takes the entry below the first one and drops pad 1's wizard out.
                yield return run.Tap(1, GameRun.DPadDown);
                yield return run.Tap(1, GameRun.A);

                // Only pad 0's wizard is left, in both lists; its icon stays opaque and pad 1's is
                // hidden. Play resumes with playerIndex back at 0.
                Assert.Equal(new[] { 0 }, Game1.players.ConvertAll(player => player.PlayerIndex));
                Assert.Single(level.Players);
                Assert.Equal(0, Game1.wizardIcons[1].Opacity);
                Assert.Equal(255, Game1.wizardIcons[0].Opacity);
                Assert.False(Game1.paused);
                Assert.Equal(0, Game1.screenManager.playerIndex);

                // Dropping out the last wizard ends the game instead and returns to the main menu.
                foreach (object step in Pause(run, 0))
                    yield return step;
                yield return run.Tap(0, GameRun.DPadDown);
                yield return run.Tap(0, GameRun.A);
                yield return GameRun.Shown(Screens.MainMenu);
                Assert.Equal(GameState.Menu, Game1.gameState);
                Assert.False(GameRun.Screen(Screens.GamePause).Active);
            }
        }

        [Fact]
        public void GameOverRetryStartsLevel1AgainWithResetWizards()
        {
            GameRun.Play(Script);

            IEnumerable<object> Script(GameRun run)
            {
                foreach (object step in run.Play("FireWizard"))
                    yield return step;
                Player wizard = Game1.players[0];
                // The gold and the raised spell make the reset visible. With a single life left,
                // the enemy's hit ends the game instead of respawning the wizard.
                wizard.Gold = 7;
                wizard.Spells[1].CurrentLevel = 3;
                wizard.Lives = 1;
                wizard.Hitpoints = 1;
                // An enemy 100 pixels to the right, with its old path dropped, reaches the wizard
                // and takes its last hitpoint.
                wizard.Level.CPUS[0].Position = wizard.Position + new Vector2(100, 0);
                wizard.Level.CPUS[0].ErasePath();
                yield return GameRun.Shown(Screens.GameOver);
                Assert.True(Game1.paused);

                Level gameOver = wizard.Level;
                yield return run.Tap(0, GameRun.A);
                // Retry builds a new Level, so waiting for the wizard's level to change waits for
                // the restart itself.
                yield return (Func<bool>)(() => wizard.Level != gameOver);
                // The same Player object is kept and reset: 5 lives, 0 gold, 200 hitpoints, only
                // the first spell enabled, at level 1's start point and under the instructions
                // again.
                Assert.Same(wizard, Game1.players[0]);
                Assert.Equal((5, 0, 200), (wizard.Lives, wizard.Gold, wizard.Hitpoints));
                Assert.Equal(new[] { true, false, false, false }, wizard.Spells.ConvertAll(spell => spell.Enabled));
                Assert.Equal(0, Game1.currentLevel);
                Assert.Equal(wizard.Level.StartPoint, wizard.GridPosition);
                yield return GameRun.Shown(Screens.Instructions);
            }
        }
    }
}
