/*
 * Checks how a level ends and how a finished game is kept. It covers reaching the exit, the
 * level-end and game-end screens, the save written after the last level, and the level select that
 * save unlocks, which starts stronger wizards. GameRun.Play deletes the save folder unless told to
 * keep it, so tests that need a save either keep the folder between two runs or write the file
 * beforehand. The Storage replacement maps the game's container to a folder of that name under
 * SaveFolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Xunit;

namespace Angry_Wizards.Tests
{
    public class ProgressTests
    {
        /// <summary>
        /// Sets the wizard on the exit's centre and gives the game 30 frames to react.
        /// </summary>
        internal static IEnumerable<object> ToTheExit(Player wizard)
        {
            wizard.Position = new Vector2(wizard.Level.ExitBounds.Center.X, wizard.Level.ExitBounds.Center.Y);
            yield return 30;
        }

        [Fact]
        public void OnlyTheOpenExitEndsTheLevelAndNextLevelMovesOn()
        {
            GameRun.Play(Script);

            IEnumerable<object> Script(GameRun run)
            {
                foreach (object step in run.Play("FireWizard"))
                    yield return step;
                Player wizard = Game1.players[0];
                Level level = wizard.Level;
                foreach (object step in ToTheExit(wizard))
                    yield return step;
                // The exit does nothing while the level is shut.
                Assert.False(Game1.paused);
                Assert.False(GameRun.Screen(Screens.LevelEnd).Active);

                level.Open = true;
                yield return GameRun.Shown(Screens.LevelEnd);
                Assert.True(Game1.paused);
                // Up then A on the level-end screen moves on to level 2: currentLevel 1, a new
                // Level object and the wizard at its start point.
                yield return run.Tap(0, GameRun.DPadUp);
                yield return run.Tap(0, GameRun.A);
                Assert.False(Game1.paused);
                Assert.Equal(1, Game1.currentLevel);
                Assert.NotSame(level, wizard.Level);
                Assert.Equal(wizard.Level.StartPoint, wizard.GridPosition);
            }
        }

        [Fact]
        public void TheLastLevelsExitEndsTheGameWhichIsSavedAndLoadedAtTheNextStart()
        {
            GameRun.Play(EndTheGame);
            // The finished game is saved as the text true in savegame.sav, inside the container's
            // folder.
            Assert.Equal("true", File.ReadAllText(Path.Combine(GameRun.SaveFolder, "Game1StorageContainer", "savegame.sav")).Trim());
            GameRun.Play(StartAgain, keepSave: true);

            IEnumerable<object> EndTheGame(GameRun run)
            {
                foreach (object step in run.Play("IceWizard"))
                    yield return step;
                // ChangeLevel is called directly, one level per call, up to currentLevel 29, the
                // 30th level counting from 0. Its exit leads to the game-end screen rather than
                // the level-end one.
                while (Game1.currentLevel < 29)
                    Game1.ChangeLevel();
                Player wizard = Game1.players[0];
                wizard.Level.Open = true;
                foreach (object step in ToTheExit(wizard))
                    yield return step;
                Assert.False(GameRun.Screen(Screens.LevelEnd).Active);
                yield return GameRun.Shown(Screens.GameEnd);
                yield return run.Tap(0, GameRun.A);
                yield return GameRun.Shown(Screens.MainMenu);
                // Once the game is finished, the main menu's second entry turns white.
                Assert.Equal(Color.White, GameRun.Screen(Screens.MainMenu).InteractiveTexts[1].Tint);
            }

            IEnumerable<object> StartAgain(GameRun run)
            {
                yield return GameRun.Shown(Screens.Splash);
                // On the next start, the entry is still grey at the splash and turns white once
                // the main menu opens, so the save has been loaded by then. Down then A on that
                // entry opens the level select.
                Assert.Equal(Color.Gray, GameRun.Screen(Screens.MainMenu).InteractiveTexts[1].Tint);
                yield return run.Tap(0, GameRun.Start);
                yield return GameRun.Shown(Screens.MainMenu);
                Assert.Equal(Color.White, GameRun.Screen(Screens.MainMenu).InteractiveTexts[1].Tint);
                yield return run.Tap(0, GameRun.DPadDown);
                yield return run.Tap(0, GameRun.A);
                yield return GameRun.Shown(Screens.SelectLevel);
            }
        }

        [Fact]
        public void APickedLevelStartsThereWithTheUberWizards()
        {
            // A save that already marks the game as finished, so the level select opens without
            // the game being played through.
            Directory.CreateDirectory(Path.Combine(GameRun.SaveFolder, "Game1StorageContainer"));
            File.WriteAllText(Path.Combine(GameRun.SaveFolder, "Game1StorageContainer", "savegame.sav"), "true\n");
            GameRun.Play(Script, keepSave: true);

            IEnumerable<object> Script(GameRun run)
            {
                foreach (object step in ToSelectLevel(run))
                    yield return step;
                // Right, down and A on the level select pick level 8, which is kept in
                // levelSelected.
                yield return run.Tap(0, GameRun.DPadRight);
                yield return 20;
                yield return run.Tap(0, GameRun.DPadDown);
                yield return run.Tap(0, GameRun.A);
                Assert.Equal(8, Game1.levelSelected);
                yield return GameRun.Shown(Screens.NewGame);
                // Pad 1 joins as the ice wizard, while pad 0 stays the fire wizard.
                yield return run.Tap(1, GameRun.Start);
                yield return run.Tap(1, GameRun.DPadRight);
                yield return run.Tap(0, GameRun.A);
                yield return (Func<bool>)(() => Game1.gameState == GameState.PlayGame);

                // Level 8 is currentLevel 7, counting from 0. Play starts at once with no
                // instructions, and levelSelected goes back to -1.
                Assert.Equal(7, Game1.currentLevel);
                Assert.False(Game1.paused);
                Assert.False(GameRun.Screen(Screens.Instructions).Active);
                Assert.Equal(-1, Game1.levelSelected);
                Assert.Equal(new[] { "FireWizard", "IceWizard" }, Game1.players.ConvertAll(player => player.Name));
                foreach (Player wizard in Game1.players)
                {
                    // Each wizard starts at hitpoints level 5 with every spell at level 5 and two
                    // imps placed in its level.
                    Assert.Equal(5, wizard.HitpointsLevel);
                    Assert.All(wizard.Spells, spell => Assert.Equal(5, spell.CurrentLevel));
                    Assert.Equal(2, wizard.Imps.Count);
                    Assert.Equal(wizard.Level, wizard.Imps[0].Level);
                }
            }
        }

        /// <summary>
        /// Main menu, then down and A to the level select. The entry acts only once a save marks
        /// the game as finished.
        /// </summary>
        static IEnumerable<object> ToSelectLevel(GameRun run)
        {
            foreach (object step in run.ToMainMenu())
                yield return step;
            yield return run.Tap(0, GameRun.DPadDown);
            yield return run.Tap(0, GameRun.A);
            yield return GameRun.Shown(Screens.SelectLevel);
        }
    }
}
