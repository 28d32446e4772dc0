/*
 * Checks a new game and the rules of play by driving the real game through GameRun. It covers who
 * joins and where they spawn, the instructions that hold level 1 paused, what a level file yields,
 * how enemies path round walls, spell damage, pickups and a respawn. Most scripts steer the game
 * with the virtual pads, then set player, enemy or token state straight on the objects to stage a
 * case quickly. The path test instead builds its own Level and calls the CPUs' Update itself, so
 * its 600 steps run within a single game frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

namespace Angry_Wizards.Tests
{
    public class PlayTests
    {
        /// <summary>
        /// Returns the lambda unchanged. Typed as Func&lt;bool&gt;, it can be yielded where a bare
        /// lambda has no type, and GameRun then waits until it holds.
        /// </summary>
        static Func<bool> Until(Func<bool> condition)
        {
            return condition;
        }

        [Fact]
        public void ANewGameWithTwoPadsStartsLevel1WithAFireAndAnIceWizard()
        {
            GameRun.Play(Script);

            IEnumerable<object> Script(GameRun run)
            {
                foreach (object step in run.StartGame("FireWizard", "IceWizard"))
                    yield return step;

                // currentLevel counts from 0, so 0 is level 1. Players follow the order in which
                // their pads joined, and the second wizard also spawns on the start point.
                Assert.Equal(0, Game1.currentLevel);
                Assert.Collection(Game1.players,
                    player => Assert.Equal(("FireWizard", 0), (player.Name, player.PlayerIndex)),
                    player => Assert.Equal(("IceWizard", 1), (player.Name, player.PlayerIndex)));
                Assert.Equal(Game1.players[0].Level.StartPoint, Game1.players[1].GridPosition);
                Assert.True(Game1.paused);
            }
        }

        [Fact]
        public void TheInstructionsWaitOverLevel1UntilA()
        {
            GameRun.Play(Script);

            IEnumerable<object> Script(GameRun run)
            {
                foreach (object step in run.StartGame("IceWizard"))
                    yield return step;
                yield return GameRun.Shown(Screens.Instructions);
                // Kept so the test can check that leaving the instructions swaps in a different
                // music cue object.
                Microsoft.Xna.Framework.Audio.Cue music = Game1.gameMusicCue;
                // Sixty frames with no input must leave the game paused.
                yield return 60;
                Assert.True(Game1.paused);
                yield return run.Tap(0, GameRun.A);
                Assert.False(Game1.paused);
                Assert.NotSame(music, Game1.gameMusicCue);
                yield return Until(() => !GameRun.Screen(Screens.Instructions).Active);
                Vector2 start = Game1.players[0].Position;
                yield return run.Axis(0, GameRun.LeftX, 32000);
                yield return 20;
                Assert.True(Game1.players[0].Position.X > start.X);
            }
        }

        [Fact]
        public void ALevelFileGivesTilesStartKeyExitEnemiesAndBoss()
        {
            GameRun.Play(Script);

            IEnumerable<object> Script(GameRun run)
            {
                foreach (object step in run.StartGame("FireWizard"))
                    yield return step;
                Level level = Game1.players[0].Level;
                // Level 1 is 14 cells by 9, and Tiles is indexed by column, then row.
                Assert.Equal(new Point(14, 9), level.GridSize);
                Assert.Equal(Tile.Wall, level.Tiles[0, 0]);
                Assert.Equal(Tile.Wall, level.Tiles[6, 3]);
                Assert.Equal(Tile.Tile, level.Tiles[1, 1]);
                Assert.Equal(new Point(1, 3), level.StartPoint);
                Assert.Equal(new Point(1, 3), Game1.players[0].GridPosition);
                Assert.Equal(new Point(12, 3), level.Key.GridPosition);
                // With 250-pixel cells, the centre 3125, 1875 is that of cell (12, 7): 12 * 250 +
                // 125 and 7 * 250 + 125.
                Assert.Equal(new Point(12 * 250 + 125, 7 * 250 + 125), level.ExitBounds.Center);
                Assert.False(level.Open);
                // GetCoordinates turns each enemy's pixel position back into its cell.
                Assert.Equal(new[] { new Point(10, 3), new Point(9, 6) }, level.CPUS.ConvertAll(cpu => Level.GetCoordinates(cpu.Position)));
                Assert.Null(level.Boss);

                // Loaded on its own, the level 10 file gives a boss of 600 hitpoints and no key.
                Level bossLevel = new Level("Game/Level 10", LevelTheme.Goblins);
                Assert.Null(bossLevel.Key);
                Assert.Equal(600, bossLevel.Boss.MaxHitpoints);
            }
        }

        [Fact]
        public void AnEnemyComesRoundAWallAndAnEnemyWithNoPathStays()
        {
            GameRun.Play(Script);

            IEnumerable<object> Script(GameRun run)
            {
                foreach (object step in run.StartGame("FireWizard"))
                    yield return step;

                // A level of its own with two players spawned into it. The second player is then
                // moved to the centre of cell (7, 2), where, by the asserts below, no enemy
                // reaches it.
                Level level = new Level("Test/Path", LevelTheme.Goblins);
                Player near = new Player("FireWizard", 0), boxedIn = new Player("IceWizard", 1);
                level.SpawnPlayer(near);
                level.SpawnPlayer(boxedIn);
                boxedIn.Position = Level.GetCoordinates(new Point(7, 2)) + new Vector2(125);
                CPU chaser = level.CPUS[0], boxed = level.CPUS[1];
                Vector2 boxedStart = boxed.Position;

                // Both enemies get 600 updates inside this one frame. After each update, the
                // chaser's cell must still be floor, so it never stands in a wall while coming
                // round one.
                for (int frame = 0; frame < 600; frame++)
                {
                    chaser.Update();
                    boxed.Update();
                    Point cell = Level.GetCoordinates(chaser.Position);
                    Assert.Equal(Tile.Tile, level.Tiles[cell.X, cell.Y]);
                }

                // The chaser reached and hurt the near player, while the other enemy never left
                // its spot and the player at (7, 2) was never hit.
                Assert.True(near.Hitpoints < near.MaxHitpoints);
                Assert.Equal(boxedStart, boxed.Position);
                Assert.Equal(boxedIn.MaxHitpoints, boxedIn.Hitpoints);

                // The estimate adds the distances along both axes, also when they go opposite ways
                Node node = new Node(new Point(5, 5), new Point(4, 6), new Point(), true);
                // From (5, 5) to (4, 6) is one cell on each axis, two in all, so 20 means 10 a
                // cell. The target (6, 4) lies the opposite way on both axes and gives the same
                // 20.
                Assert.Equal(20, node.H);
                node.CalculateH(new Point(6, 4));
                Assert.Equal(20, node.H);
            }
        }

        [Fact]
        public void AFireballHittingAnEnemyTakesTheSpellsDamage()
        {
            GameRun.Play(Script);

            IEnumerable<object> Script(GameRun run)
            {
                foreach (object step in run.Play("FireWizard"))
                    yield return step;
                Player wizard = Game1.players[0];
                CPU goblin = wizard.Level.CPUS[0];
                // The first enemy is put 600 pixels right of the wizard with its path dropped,
                // leaving a gap for the fireball to cross.
                goblin.Position = wizard.Position + new Vector2(600, 0);
                goblin.ErasePath();

                // The trigger is pulled fully, then let back to its rest value, four frames each;
                // that one press casts the first spell.
                yield return run.Axis(0, GameRun.RightTrigger, short.MaxValue);
                yield return run.Axis(0, GameRun.RightTrigger, short.MinValue);
                yield return Until(() => goblin.Hitpoints < goblin.MaxHitpoints);
                // The loss equals the first spell's damage entry at index 1, the damage of a
                // single hit.
                Assert.Equal(goblin.MaxHitpoints - wizard.Spells[0].Damage[1], goblin.Hitpoints);
            }
        }

        [Fact]
        public void WizardsPickUpGoldTheKeyAndOnlyTheirOwnDiamonds()
        {
            GameRun.Play(Script);

            IEnumerable<object> Script(GameRun run)
            {
                foreach (object step in run.Play("FireWizard"))
                    yield return step;
                Player wizard = Game1.players[0];
                Level level = wizard.Level;
                // Emptied so that only the tokens added below can be picked up.
                level.Tokens.Clear();

                foreach (TokenType type in new[] { TokenType.Gold, TokenType.IceDiamond, TokenType.FireDiamond })
                {
                    // Each token sits at cell (3, 3) and is removed after its check, so only one
                    // lies in the level at a time. The wizard is set on it, offset by (125, 75),
                    // and given two frames for the pickup.
                    Token token = new Token(type, Level.GetCoordinates(new Point(3, 3)), level.GridSize.Y);
                    level.Tokens.Add(token);
                    wizard.Position = token.Position + new Vector2(125, 75);
                    yield return 2;
                    // The fire wizard takes the gold and the fire diamond and leaves only the ice
                    // diamond active. That makes one gold and one diamond, with pad 0's gold text
                    // showing 1.
                    Assert.Equal(type == TokenType.IceDiamond, token.Active);
                    level.Tokens.Remove(token);
                }
                Assert.Equal((1, 1), (wizard.Gold, wizard.Diamonds));
                Assert.Equal("1", Game1.wizardGoldCoinsText[0].Text);

                // Stepping onto the key opens the level and deactivates the key.
                wizard.Position = level.Key.Position + new Vector2(125, 75);
                yield return 2;
                Assert.True(level.Open);
                Assert.False(level.Key.Active);
            }
        }

        [Fact]
        public void ADeadWizardInSinglePlayComesBackAtTheStartWithALifeLess()
        {
            GameRun.Play(Script);

            IEnumerable<object> Script(GameRun run)
            {
                foreach (object step in run.Play("FireWizard"))
                    yield return step;
                Player wizard = Game1.players[0];
                // An enemy 100 pixels away finishes a wizard left on 1 hitpoint. Single play
                // starts with 5 lives, so one death leaves 4.
                wizard.Level.CPUS[0].Position = wizard.Position + new Vector2(100, 0);
                wizard.Level.CPUS[0].ErasePath();
                wizard.Hitpoints = 1;
                yield return Until(() => wizard.Hitpoints <= 0);
                Assert.Equal(4, wizard.Lives);
                // The enemy is killed so it can't strike again, and the wizard is moved one
                // 250-pixel cell to the right, so its return to the start shows.
                wizard.Level.CPUS[0].Hitpoints = 0;
                wizard.Position += new Vector2(250, 0);
                yield return Until(() => wizard.Hitpoints > 0);
                // The wizard is back at full hitpoints on the start point, and lives stay at 4, so
                // the death is counted once.
                Assert.Equal(wizard.MaxHitpoints, wizard.Hitpoints);
                Assert.Equal(wizard.Level.StartPoint, wizard.GridPosition);
                Assert.Equal(4, wizard.Lives);
            }
        }
    }
}
