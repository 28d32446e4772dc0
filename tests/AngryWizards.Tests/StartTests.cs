/*
 * Checks the screens before play: the splash, the main menu, credits, the trial purchase entry and
 * exit. Each test is an iterator script that GameRun.Play steps through, yielding taps, waits for
 * a screen to show, and integer steps.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Angry_Wizards.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartOnTheSplashOpensTheMainMenu()
        {
            GameRun.Play(Script);

            IEnumerable<object> Script(GameRun run)
            {
                yield return GameRun.Shown(Screens.Logo);
                yield return GameRun.Shown(Screens.Splash);
                Assert.False(GameRun.Screen(Screens.MainMenu).Active);
                // Start is pressed on pad 1, not pad 0. The assert below confirms that the pad
                // which pressed Start becomes playerIndex.
                yield return run.Tap(1, GameRun.Start);
                yield return GameRun.Shown(Screens.MainMenu);
                Assert.Equal(GameState.Menu, Game1.gameState);
                Assert.Equal(1, Game1.screenManager.playerIndex);
            }
        }

        [Fact]
        public void CreditsOpensAndBReturnsToTheMainMenu()
        {
            GameRun.Play(Script);

            IEnumerable<object> Script(GameRun run)
            {
                foreach (object step in run.ToMainMenu())
                    yield return step;
                // The cursor starts on 0, and one press down lands on 2 (see the next test), so
                // the credits entry is index 2.
                yield return run.Tap(0, GameRun.DPadDown);
                yield return run.Tap(0, GameRun.A);
                yield return GameRun.Shown(Screens.Credits);
                Assert.False(GameRun.Screen(Screens.MainMenu).Active);
                yield return run.Tap(0, GameRun.B);
                yield return GameRun.Shown(Screens.MainMenu);
                Assert.False(GameRun.Screen(Screens.Credits).Active);
            }
        }

        [Fact]
        public void TheMainMenuSkipsLockedSelectLevelAndPurchaseOpensNothingInTrial()
        {
            GameRun.Play(Script);

            IEnumerable<object> Script(GameRun run)
            {
                foreach (object step in run.ToMainMenu())
                    yield return step;
                yield return run.Tap(0, GameRun.DPadDown);
                Assert.Equal(2, GameRun.Screen(Screens.MainMenu).SelectedIndex);
                yield return 20;
                // Moving up from 2 lands on 0, skipping the locked entry at 1. Moving up again
                // from 0 wraps to 4, and the next press up reaches 3.
                yield return run.Tap(0, GameRun.DPadUp);
                Assert.Equal(0, GameRun.Screen(Screens.MainMenu).SelectedIndex);
                yield return 20;
                yield return run.Tap(0, GameRun.DPadUp);
                yield return 20;
                yield return run.Tap(0, GameRun.DPadUp);
                Assert.Equal("Purchase", GameRun.Screen(Screens.MainMenu).InteractiveTexts[3].Text);
                Assert.Equal(3, GameRun.Screen(Screens.MainMenu).SelectedIndex);
                yield return run.Tap(0, GameRun.A);
                // In trial mode, choosing Purchase must leave the main menu as the only active
                // screen, with nothing else opened over it.
                yield return 200;
                Assert.True(Guide.IsTrialMode);
                Assert.Equal(ScreenState.Active, GameRun.Screen(Screens.MainMenu).ScreenState);
                Assert.Single(Game1.screenManager.screens, screen => screen.Active);
            }
        }

        [Fact]
        public void ExitQuitsTheGame()
        {
            GameRun.Play(Script, quits: true);

            IEnumerable<object> Script(GameRun run)
            {
                foreach (object step in run.ToMainMenu())
                    yield return step;
                yield return run.Tap(0, GameRun.DPadUp);
                // One press up from the start wraps to the last entry, 4, which is Exit.
                Assert.Equal(4, GameRun.Screen(Screens.MainMenu).SelectedIndex);
                yield return run.Tap(0, GameRun.A);
                // This condition is never true, so the script cannot finish on its own. With
                // quits: true, the run has to end through the game quitting after Exit is chosen.
                yield return (System.Func<bool>)(() => false);
            }
        }
    }
}
