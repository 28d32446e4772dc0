/*
 * Builds a player's upgrade screen: pictures, labels, a buy button, a continue button and six
 * bars, all placed from the viewport's title-safe area and the sizes of shared Game1 textures. The
 * constructor only fills the lists inherited from Screen, and Update and Draw hand the rest to
 * Screen. While the screen is Active, each Update runs SelectButton, which moves one vertical
 * cursor (selectedIndex) with the left thumbstick or D-pad. Index 0 stands for the buy picture and
 * 1 to 6 for interactiveBars[0] to [5], and the cursor wraps at both ends.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Angry_Wizards
{
    class Upgrades : Screen
    {
        /// <summary>
        /// Counts SelectButton calls since the cursor last moved; it is only incremented while the
        /// screen is Active and is reset to 0 on every move, so it acts as a repeat delay.
        /// </summary>
        int iterations;

        /// <summary>
        /// The background is handed to Screen as its own Picture at Vector2.Zero. Everything else
        /// here is an absolute position computed once, so a different viewport needs a new
        /// instance.
        /// </summary>
        public Upgrades(Texture2D background, Viewport viewport, Texture2D black, SpriteFont font, Transition transition, int timePerTransition) : base(transition, timePerTransition, new Picture(background, Vector2.Zero, .1f, 255), viewport, black)
        {
            //Add pictures
            pictures.Add(new Picture(Game1.fireWizard, new Vector2(viewport.TitleSafeArea.Left, viewport.TitleSafeArea.Top), .15f, 255));

            // Shares the fire wizard's exact position, so the two wizard textures sit stacked on
            // the same spot. The same pairing recurs below for the gems, imps, spell icons and
            // cost gems.
            pictures.Add(new Picture(Game1.iceWizard, new Vector2(viewport.TitleSafeArea.Left, viewport.TitleSafeArea.Top), .15f, 255));

            pictures.Add(new Picture(Game1.goldCoin_Big, new Vector2(viewport.TitleSafeArea.Left + Game1.fireWizard.Width + 35, viewport.TitleSafeArea.Top + 260), .15f, 255));

            // The gem is placed 35 px higher than the coin on the same row, at x = coin x + coin
            // width + 75.
            pictures.Add(new Picture(Game1.fireGem_Big, new Vector2(viewport.TitleSafeArea.Left + Game1.fireWizard.Width + 35 + Game1.goldCoin_Big.Width + 75, viewport.TitleSafeArea.Top + 260 - 35), .15f, 255));

            pictures.Add(new Picture(Game1.iceGem_Big, new Vector2(viewport.TitleSafeArea.Left + Game1.fireWizard.Width + 35 + Game1.goldCoin_Big.Width + 75, viewport.TitleSafeArea.Top + 260 - 35), .15f, 255));

            pictures.Add(new Picture(Game1.column, new Vector2(viewport.TitleSafeArea.Left + Game1.fireWizard.Width + 35 + Game1.goldCoin_Big.Width + 50 + Game1.fireGem_Big.Width + 20, 0), .3f, 255));

            // Right-aligned 20 px inside the title-safe edge. The ice imp below reuses impFire's
            // width, so both land on the same spot.
            pictures.Add(new Picture(Game1.impFire, new Vector2(viewport.TitleSafeArea.Right - Game1.impFire.Width - 20, viewport.TitleSafeArea.Top), .15f, 255));

            pictures.Add(new Picture(Game1.impIce, new Vector2(viewport.TitleSafeArea.Right - Game1.impFire.Width - 20, viewport.TitleSafeArea.Top), .15f, 255));

            // Left-hand icon column: x = Right - bar width - 20 - icon width - 20, so each icon
            // ends 20 px left of its bar. Row 0 starts at Top + imp height + 20, just under the
            // imps.
            pictures.Add(new Picture(Game1.impsLevel, new Vector2(viewport.TitleSafeArea.Right - Game1.interactiveBar.Width - 20 - Game1.impsLevel.Width - 20, viewport.TitleSafeArea.Top + Game1.impFire.Height + 20), .15f, 255));

            pictures.Add(new Picture(Game1.HP, new Vector2(viewport.TitleSafeArea.Right - Game1.interactiveBar.Width - 20 - Game1.impsLevel.Width - 20, viewport.TitleSafeArea.Top + Game1.impFire.Height + 20 + Game1.interactiveBar.Height + 20), .15f, 255));

            pictures.Add(new Picture(Game1.fireballIcon, new Vector2(viewport.TitleSafeArea.Right - Game1.interactiveBar.Width - 20 - Game1.impsLevel.Width - 20, viewport.TitleSafeArea.Top + Game1.impFire.Height + 20 + Game1.interactiveBar.Height + 20 + Game1.interactiveBar.Height + 20), .15f, 255));

            // Spell icon rows start two bar-rows below the imps-level row, that is Top + impHeight
            // + 20 + 2*(barHeight + 20). With impHeight 100 and barHeight 30 this is y = 220, and
            // a row index k adds k*(barHeight + 40).
            pictures.Add(new Picture(Game1.iceBoltIcon, new Vector2(viewport.TitleSafeArea.Right - Game1.interactiveBar.Width - 20 - Game1.impsLevel.Width - 20, viewport.TitleSafeArea.Top + Game1.impFire.Height + 20 + Game1.interactiveBar.Height + 20 + Game1.interactiveBar.Height + 20), .21f, 255));
            
            // Row k = 1. With barHeight 30 the rows fall at 290, 360 and 430 for k = 1, 2, 3.
            pictures.Add(new Picture(Game1.flameExplosionIcon, new Vector2(viewport.TitleSafeArea.Right - Game1.interactiveBar.Width - 20 - Game1.impsLevel.Width - 20, viewport.TitleSafeArea.Top + Game1.impFire.Height + 20 + Game1.interactiveBar.Height + 20 + Game1.interactiveBar.Height + 20 + 1 * (Game1.interactiveBar.Height + 40)), .2f, 255));

            pictures.Add(new Picture(Game1.iceShieldIcon, new Vector2(viewport.TitleSafeArea.Right - Game1.interactiveBar.Width - 20 - Game1.impsLevel.Width - 20, viewport.TitleSafeArea.Top + Game1.impFire.Height + 20 + Game1.interactiveBar.Height + 20 + Game1.interactiveBar.Height + 20 + 1 * (Game1.interactiveBar.Height + 40)), .19f, 255));
            
            pictures.Add(new Picture(Game1.blastWaveIcon, new Vector2(viewport.TitleSafeArea.Right - Game1.interactiveBar.Width - 20 - Game1.impsLevel.Width - 20, viewport.TitleSafeArea.Top + Game1.impFire.Height + 20 + Game1.interactiveBar.Height + 20 + Game1.interactiveBar.Height + 20 + 2 * (Game1.interactiveBar.Height + 40)), .18f, 255));

            pictures.Add(new Picture(Game1.frostBlastIcon, new Vector2(viewport.TitleSafeArea.Right - Game1.interactiveBar.Width - 20 - Game1.impsLevel.Width - 20, viewport.TitleSafeArea.Top + Game1.impFire.Height + 20 + Game1.interactiveBar.Height + 20 + Game1.interactiveBar.Height + 20 + 2 * (Game1.interactiveBar.Height + 40)), .17f, 255));

            pictures.Add(new Picture(Game1.fireBlastIcon, new Vector2(viewport.TitleSafeArea.Right - Game1.interactiveBar.Width - 20 - Game1.impsLevel.Width - 20, viewport.TitleSafeArea.Top + Game1.impFire.Height + 20 + Game1.interactiveBar.Height + 20 + Game1.interactiveBar.Height + 20 + 3 * (Game1.interactiveBar.Height + 40)), .16f, 255));

            pictures.Add(new Picture(Game1.iceStormIcon, new Vector2(viewport.TitleSafeArea.Right - Game1.interactiveBar.Width - 20 - Game1.impsLevel.Width - 20, viewport.TitleSafeArea.Top + Game1.impFire.Height + 20 + Game1.interactiveBar.Height + 20 + Game1.interactiveBar.Height + 20 + 3 * (Game1.interactiveBar.Height + 40)), .15f, 255));

            // Cost block: its x starts past the "Cost:" label (label width * .7 + 20) and this
            // coin sits 90 px right of the GoldCost text on the same y, Bottom - h - 130, where h
            // is the height of "1".
            pictures.Add(new Picture(Game1.goldCoin_Big, new Vector2(viewport.TitleSafeArea.Left + 25 + (font.MeasureString("Cost:").X * .7f + 20) * 1 + 90, viewport.TitleSafeArea.Bottom - font.MeasureString("1").Y - 80 - 50), .15f, 255));

            // The cost gems are 55 px right of the cost text and at Bottom - h - 90, 40 px lower
            // than the coin.
            pictures.Add(new Picture(Game1.fireGem_Big, new Vector2(viewport.TitleSafeArea.Left + 25 + (font.MeasureString("Cost:").X * .7f + 20) * 1 + 55, viewport.TitleSafeArea.Bottom - font.MeasureString("1").Y - 40 - 50), .15f, 255));

            pictures.Add(new Picture(Game1.iceGem_Big, new Vector2(viewport.TitleSafeArea.Left + 25 + (font.MeasureString("Cost:").X * .7f + 20) * 1 + 55, viewport.TitleSafeArea.Bottom - font.MeasureString("1").Y - 40 - 50), .15f, 255));

            //Add interactive texts
            interactiveTexts.Add(new InteractiveText("Player", new Vector2(viewport.TitleSafeArea.Left + Game1.fireWizard.Width + 25, viewport.TitleSafeArea.Top), Color.Black, Color.Black, .15f, SelectionType.None, -1, font, 1, false));

            // The labels run down the column right of the wizard (wizard width + 25) at Top, Top +
            // 110 and Top + 170. Gold and Diamonds instead sit on the currency row at Top + 260.
            interactiveTexts.Add(new InteractiveText("Hitpoints: ", new Vector2(viewport.TitleSafeArea.Left + Game1.fireWizard.Width + 25, viewport.TitleSafeArea.Top + 110), Color.Black, Color.Black, .15f, SelectionType.None, -1, font, .7f, false));

            interactiveTexts.Add(new InteractiveText("Gold", new Vector2(viewport.TitleSafeArea.Left + Game1.fireWizard.Width + 35 + Game1.goldCoin_Big.Width + 15, viewport.TitleSafeArea.Top + 260), Color.Black, Color.Black, .15f, SelectionType.None, -1, font, .7f, false));

            interactiveTexts.Add(new InteractiveText("Diamonds", new Vector2(viewport.TitleSafeArea.Left + Game1.fireWizard.Width + 35 + Game1.goldCoin_Big.Width + 50 + Game1.fireGem_Big.Width + 15, viewport.TitleSafeArea.Top + 260), Color.Black, Color.Black, .15f, SelectionType.None, -1, font, .7f, false));

            interactiveTexts.Add(new InteractiveText("Imps", new Vector2(viewport.TitleSafeArea.Left + Game1.fireWizard.Width + 25, viewport.TitleSafeArea.Top + 170), Color.Black, Color.Black, .15f, SelectionType.None, -1, font, .7f, false));

            interactiveTexts.Add(new InteractiveText("Cost:", new Vector2(viewport.TitleSafeArea.Left + 25, viewport.TitleSafeArea.Bottom - font.MeasureString("1").Y - 90 - 50), Color.Black, Color.Black, .15f, SelectionType.None, -1, font, .8f, false));

            // Same x as the cost pictures minus their 90/55 offsets, with y 10 px below the
            // "Cost:" label, which is at Bottom - h - 140.
            interactiveTexts.Add(new InteractiveText("GoldCost", new Vector2(viewport.TitleSafeArea.Left + 25 + (font.MeasureString("Cost:").X * .7f + 20) * 1, viewport.TitleSafeArea.Bottom - font.MeasureString("1").Y - 80 - 50), Color.Black, Color.Black,.15f, SelectionType.None, -1, font, .7f, false));

            // Sits 80 px below GoldCost, at Bottom - h - 50.
            interactiveTexts.Add(new InteractiveText("DiamondsCost", new Vector2(viewport.TitleSafeArea.Left + 25 + (font.MeasureString("Cost:").X * .7f + 20) * 1, viewport.TitleSafeArea.Bottom - font.MeasureString("1").Y - 50), Color.Black, Color.Black, .15f, SelectionType.None, -1, font, .7f, false));

            //Add interactive pictures
            interactivePictures.Add(new InteractivePicture(Game1.buy, new Vector2(viewport.TitleSafeArea.Right - Game1.impFire.Width - Game1.buy.Width - 40, viewport.TitleSafeArea.Top + Game1.impFire.Height / 2 - Game1.buy.Height / 2) + new Vector2(Game1.buy.Width / 2, Game1.buy.Height / 2), null, null, new Vector2(Game1.buy.Width / 2, Game1.buy.Height / 2), SelectionType.ChangeScale, .15f, 50, Color.White, Color.White));
            
            // Drawn with a zero origin, so its top-left is placed at Left and Bottom - its height,
            // which puts it flush with the bottom-left corner.
            interactivePictures.Add(new InteractivePicture(Game1.buyContinue, new Vector2(viewport.TitleSafeArea.Left, viewport.TitleSafeArea.Bottom - Game1.buyContinue.Height), null, null, Vector2.Zero, SelectionType.OpacityFlash, .16f, 100, Color.White, Color.White));

            // The continue button is switched on here and SelectButton never touches it, so it
            // stays Active whatever the cursor does.
            interactivePictures[1].Active = true;

            //Add interactive bars
            interactiveBars.Add(new InteractiveBar(Game1.interactiveBar, new Vector2(viewport.TitleSafeArea.Right - Game1.interactiveBar.Width - 20, viewport.TitleSafeArea.Top + Game1.impFire.Height + 20), Game1.interactiveBarFrame, null, Vector2.Zero, SelectionType.AddFrame, .15f, -1, Color.White, Color.White, Game1.interactiveBarBar));

            // Bars 0 and 1 line up with the imps-level and HP icon rows. From bar 2 on the spacing
            // uses +35 instead of the icons' +20, so the spell bars sit 15 px below their icon
            // rows (with barHeight 30: 235, 305, 375, 445).
            interactiveBars.Add(new InteractiveBar(Game1.interactiveBar, new Vector2(viewport.TitleSafeArea.Right - Game1.interactiveBar.Width - 20, viewport.TitleSafeArea.Top + Game1.impFire.Height + 20 + Game1.interactiveBar.Height + 20), Game1.interactiveBarFrame, null, Vector2.Zero, SelectionType.AddFrame, .15f, -1, Color.White, Color.White, Game1.interactiveBarBar));

            // The spell bars use .12f rather than .15f; the first two bars and all pictures keep
            // .15f.
            interactiveBars.Add(new InteractiveBar(Game1.interactiveBar, new Vector2(viewport.TitleSafeArea.Right - Game1.interactiveBar.Width - 20, viewport.TitleSafeArea.Top + Game1.impFire.Height + 20 + Game1.interactiveBar.Height + 20 + Game1.interactiveBar.Height + 35), Game1.interactiveBarFrame, null, Vector2.Zero, SelectionType.AddFrame, .12f, -1, Color.White, Color.White, Game1.interactiveBarBar));
            
            interactiveBars.Add(new InteractiveBar(Game1.interactiveBar, new Vector2(viewport.TitleSafeArea.Right - Game1.interactiveBar.Width - 20, viewport.TitleSafeArea.Top + Game1.impFire.Height + 20 + Game1.interactiveBar.Height + 20 + Game1.interactiveBar.Height + 35 + 1 * (Game1.interactiveBar.Height + 40)), Game1.interactiveBarFrame, null, Vector2.Zero, SelectionType.AddFrame, .12f, -1, Color.White, Color.White, Game1.interactiveBarBar));

            interactiveBars.Add(new InteractiveBar(Game1.interactiveBar, new Vector2(viewport.TitleSafeArea.Right - Game1.interactiveBar.Width - 20, viewport.TitleSafeArea.Top + Game1.impFire.Height + 20 + Game1.interactiveBar.Height + 20 + Game1.interactiveBar.Height + 35 + 2 * (Game1.interactiveBar.Height + 40)), Game1.interactiveBarFrame, null, Vector2.Zero, SelectionType.AddFrame, .12f, -1, Color.White, Color.White, Game1.interactiveBarBar));

            interactiveBars.Add(new InteractiveBar(Game1.interactiveBar, new Vector2(viewport.TitleSafeArea.Right - Game1.interactiveBar.Width - 20, viewport.TitleSafeArea.Top + Game1.impFire.Height + 20 + Game1.interactiveBar.Height + 20 + Game1.interactiveBar.Height + 35 + 3 * (Game1.interactiveBar.Height + 40)), Game1.interactiveBarFrame, null, Vector2.Zero, SelectionType.AddFrame, .12f, -1, Color.White, Color.White, Game1.interactiveBarBar));

            // The cursor starts on bar 0 (index 1), matching the Active flag set just below. The
            // buy picture (index 0) starts inactive.
            selectedIndex = 1;

            interactiveBars[0].Active = true;
        }

        /// <summary>
        /// Input is read only in the Active state, so no selection moves while Screen is in another
        /// state. base.Update still runs every call.
        /// </summary>
        public override void Update(GamePadState gamePadState, GamePadState previousGamePadState)
        {
            //Select item
            if (screenState == ScreenState.Active)
            SelectButton(gamePadState, previousGamePadState);

            base.Update(gamePadState, previousGamePadState);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Moves the cursor at most once per threshold of iterations. For the thumbstick the
        /// threshold is CHANGE_SELECTION_TIME / |Y|, so pushing harder scrolls faster: at Y = -0.5
        /// it takes twice CHANGE_SELECTION_TIME, at -1 exactly CHANGE_SELECTION_TIME. The ±0.1
        /// deadzone keeps small drift from moving it. The D-pad uses the flat
        /// CHANGE_SELECTION_TIME. Because &amp;&amp; binds tighter than ||, each condition is
        /// (stick test) || (D-pad test).
        /// </summary>
        private void SelectButton(GamePadState gamePadState, GamePadState previousGamePadState)
        {
            iterations++;

            //Scroll the selected button down
            if (iterations >= (CHANGE_SELECTION_TIME * (1/-gamePadState.ThumbSticks.Left.Y))  && gamePadState.ThumbSticks.Left.Y < -.1f || (iterations >= CHANGE_SELECTION_TIME && gamePadState.DPad.Down == ButtonState.Pressed))
            {
                // Resetting the counter here also blocks the up test below in the same call
                // whenever CHANGE_SELECTION_TIME is positive.
                iterations = 0;

                // Moving from index i to i+1 activates bar i (that is, selectedIndex - 1 after the
                // increment) and deactivates bar i-1. For example, 3 → 4 turns on
                // interactiveBars[3] and off [2].
                if (selectedIndex >= 1 && selectedIndex < 6)
                {
                    selectedIndex++;
                    interactiveBars[selectedIndex - 1].Active = true;
                    interactiveBars[selectedIndex - 2].Active = false;
                }
                else if (selectedIndex == 0)
                {
                    selectedIndex++;
                    interactivePictures[0].Active = false;
                    interactiveBars[0].Active = true;
                }
                else if (selectedIndex == 6)
                {
                    // Wraps from the last bar back to the buy picture, closing the loop 0 → 1 → …
                    // → 6 → 0.
                    selectedIndex = 0;
                    interactivePictures[0].Active = true;
                    interactiveBars[5].Active = false;
                }
            }

            //Scroll the selected button up
            if (iterations >= (CHANGE_SELECTION_TIME * (1/gamePadState.ThumbSticks.Left.Y)) && gamePadState.ThumbSticks.Left.Y > .1f || (iterations >= CHANGE_SELECTION_TIME && gamePadState.DPad.Up == ButtonState.Pressed))
            {
                // Mirror of the down case, with the same threshold scaled by the stick's positive
                // Y.
                iterations = 0;

                // Moving from i to i-1 activates bar i-2 and deactivates bar i-1. For example, 4 →
                // 3 turns on interactiveBars[2] and off [3].
                if (selectedIndex > 1 && selectedIndex <= 6)
                {
                    selectedIndex--;
                    interactiveBars[selectedIndex - 1].Active = true;
                    interactiveBars[selectedIndex].Active = false;
                }
                else if (selectedIndex == 0)
                {
                    // Up from the buy picture wraps to the last bar.
                    selectedIndex = 6;
                    interactivePictures[0].Active = false;
                    interactiveBars[5].Active = true;
                }
                else if (selectedIndex == 1)
                {
                    // Up from the first bar lands on the buy picture, so the buy picture sits
                    // between bar 5 and bar 0 in the cycle.
                    selectedIndex = 0;
                    interactivePictures[0].Active = true;
                    interactiveBars[0].Active = false;
                }
            }
        } 
    }
}
