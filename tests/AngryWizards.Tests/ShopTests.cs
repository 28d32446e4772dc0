/*
 * Drives the shop screens through scripted pad input and checks what they show and what buying
 * changes. ToShop clears level 1 to reach the first Upgrades screen, and Select moves the cursor
 * there. Each test then changes the wizard's gold or spell levels directly before tapping, so the
 * expected prices and totals are known.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

namespace Angry_Wizards.Tests
{
    public class ShopTests
    {
        /// <summary>
        /// Plays level 1 with these wizards, ends it on its open exit and opens the first shop from LevelEnd.
        /// </summary>
        static IEnumerable<object> ToShop(GameRun run, params string[] wizards)
        {
            foreach (object step in run.Play(wizards))
                yield return step;
            // Opening the level by hand lets the walk to the exit finish without clearing the
            // level first.
            Game1.players[0].Level.Open = true;
            foreach (object step in ProgressTests.ToTheExit(Game1.players[0]))
                yield return step;
            yield return GameRun.Shown(Screens.LevelEnd);
            yield return run.Tap(0, GameRun.A);
            yield return GameRun.Shown(Screens.Upgrades1);
        }

        static IEnumerable<object> Select(GameRun run, int index)
        {
            // SelectedIndex is read again after every tap and the step after it, so the loop stops
            // as soon as the cursor is on index. If index can never be reached, the loop never
            // ends.
            while (GameRun.Screen(Screens.Upgrades1).SelectedIndex != index)
            {
                yield return run.Tap(0, GameRun.DPadDown);
                yield return 10;
            }
        }

        [Fact]
        public void EachPlayerHasAShopAndTheLastOneReturnsToLevelEnd()
        {
            GameRun.Play(Script);

            IEnumerable<object> Script(GameRun run)
            {
                foreach (object step in ToShop(run, "FireWizard", "IceWizard"))
                    yield return step;
                Screen shop = GameRun.Screen(Screens.Upgrades1);
                // With no purchases, texts 2 and 3 read "0". Later tests show text 2 follows the
                // gold total.
                Assert.Equal(new[] { "Player 1", "Hitpoints: 200", "0", "0", "Imps: 0" }, shop.InteractiveTexts.GetRange(0, 5).ConvertAll(text => text.Text));
                // Picture 0 is fully opaque and picture 1 is hidden while player 1's shop is open.
                // The second shop swaps them.
                Assert.Equal((255f, 0f), (shop.Pictures[0].Opacity, shop.Pictures[1].Opacity));
                Assert.Equal(new[] { 1, 1, 1, 0, 0, 0 }, shop.InteractiveBars.ConvertAll(bar => bar.Value));
                // Texts 6 and 7 carry the 20 and 0 that the buying test later takes from 100 gold.
                Assert.Equal(("20", "0"), (shop.InteractiveTexts[6].Text, shop.InteractiveTexts[7].Text));

                yield return run.Tap(0, GameRun.B);
                yield return GameRun.Shown(Screens.Upgrades2);
                // Pressing B passes the shop to the next player by raising playerIndex.
                Assert.Equal(1, Game1.screenManager.playerIndex);
                shop = GameRun.Screen(Screens.Upgrades2);
                Assert.Equal("Player 2", shop.InteractiveTexts[0].Text);
                Assert.Equal((0f, 255f), (shop.Pictures[0].Opacity, shop.Pictures[1].Opacity));

                // From the last player's shop, Back goes to LevelEnd and does not open another
                // shop.
                yield return run.Tap(1, GameRun.Back);
                yield return GameRun.Shown(Screens.LevelEnd);
                Assert.False(GameRun.Screen(Screens.Upgrades2).Active);
            }
        }

        [Fact]
        public void BuyingASpellLevelTakesItsPriceAndRaisesItsLevel()
        {
            GameRun.Play(Script);

            IEnumerable<object> Script(GameRun run)
            {
                foreach (object step in ToShop(run, "FireWizard"))
                    yield return step;
                Player wizard = Game1.players[0];
                wizard.Gold = 100;
                foreach (object step in Select(run, 3))
                    yield return step;
                yield return run.Tap(0, GameRun.A);
                // Entry 3 is spell 0. With 100 gold and a price of 20, the purchase leaves 80
                // gold, and the level goes from 1 to 2.
                Assert.Equal((80, 2), (wizard.Gold, wizard.Spells[0].CurrentLevel));
                // Bar 2 follows spell 0's level and text 2 follows the remaining gold.
                Assert.Equal(2, GameRun.Screen(Screens.Upgrades1).InteractiveBars[2].Value);
                Assert.Equal("80", GameRun.Screen(Screens.Upgrades1).InteractiveTexts[2].Text);

                foreach (object step in Select(run, 4))
                    yield return step;
                Assert.False(wizard.Spells[1].Enabled);
                yield return run.Tap(0, GameRun.A);
                // Entry 4 enables spell 1, so 80 gold drops to 70 and that spell costs 10.
                Assert.Equal(70, wizard.Gold);
                Assert.True(wizard.Spells[1].Enabled);
            }
        }

        [Fact]
        public void TooLittleGoldOrAFullBarBuysNothing()
        {
            GameRun.Play(Script);

            IEnumerable<object> Script(GameRun run)
            {
                foreach (object step in ToShop(run, "FireWizard"))
                    yield return step;
                Player wizard = Game1.players[0];
                wizard.Gold = 19;
                foreach (object step in Select(run, 3))
                    yield return step;
                yield return run.Tap(0, GameRun.A);
                // 19 gold is one short of the 20 shown as the price, so neither gold nor level
                // changes.
                Assert.Equal((19, 1), (wizard.Gold, wizard.Spells[0].CurrentLevel));

                wizard.Gold = 1000;
                wizard.Diamonds = 10;
                wizard.Spells[0].CurrentLevel = 10;
                // At level 10 even 1000 gold and 10 diamonds buy nothing, so the bar is full.
                yield return run.Tap(0, GameRun.A);
                Assert.Equal((1000, 10, 10), (wizard.Gold, wizard.Diamonds, wizard.Spells[0].CurrentLevel));
            }
        }

        [Fact]
        public void ABoughtImpFollowsItsWizardIntoTheNextLevel()
        {
            GameRun.Play(Script);

            IEnumerable<object> Script(GameRun run)
            {
                foreach (object step in ToShop(run, "IceWizard"))
                    yield return step;
                Player wizard = Game1.players[0];
                wizard.Gold = 30;
                yield return run.Tap(0, GameRun.DPadUp);
                Assert.Equal(0, GameRun.Screen(Screens.Upgrades1).SelectedIndex);
                yield return run.Tap(0, GameRun.A);
                // Entry 0 is the imp. 30 gold buys exactly one, leaving 0.
                Assert.Equal(0, wizard.Gold);
                Assert.Single(wizard.Imps);
                Assert.Equal("Imps: 1", GameRun.Screen(Screens.Upgrades1).InteractiveTexts[4].Text);

                yield return run.Tap(0, GameRun.B);
                yield return GameRun.Shown(Screens.LevelEnd);
                yield return run.Tap(0, GameRun.DPadUp);
                yield return run.Tap(0, GameRun.A);
                // DPadUp then A on LevelEnd starts the next level, after which currentLevel reads
                // 1.
                Assert.Equal(1, Game1.currentLevel);
                Assert.Same(wizard.Level, wizard.Imps[0].Level);
                // After the level change, the imp must share its wizard's level and stand no more
                // than 260 units from it.
                Assert.True(Game1.GetDistance(wizard.Position, wizard.Imps[0].Position) <= 260);
            }
        }
    }
}
