/*
 * Main menu screen that slides its five text entries in over a background picture. While active,
 * Update moves the highlight with stick or d-pad, skipping the grey Select Level entry, and on a
 * fresh A press starts a new game, opens the level select or credits screen, offers the
 * marketplace, or raises the quit flag. Outside trial mode its first Update removes the Purchase
 * entry and moves Exit up into that slot.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Angry_Wizards
{
    class MainMenu : Screen
    {
        /// <summary>
        /// Update calls since the highlight last moved, used as the repeat delay for held input.
        /// </summary>
        private int iterations;
        public MainMenu(Texture2D background, Viewport viewport, Texture2D black, SpriteFont font)
            : base(Transition.SlideComponents, 50, new Picture(background, Vector2.Zero, 0.1f, 255), viewport, black)
        {
            // Centre x minus the text's half width scaled by 0.8 twice, e.g. centre 640 and width
            // 200 give 640 - 64 = 576; rows step by ten percent of the safe area's bottom.
            interactiveTexts.Add(new InteractiveText("New Game", new Vector2(viewport.TitleSafeArea.Center.X - ((font.MeasureString("New Game").X / 2) * 0.8f) * 0.8f, viewport.TitleSafeArea.Bottom * 0.35f), Color.White, Color.Yellow, 0.15f, SelectionType.ChangeTint, -1, font, 0.8f, false));
            interactiveTexts[(int)Buttons.NewGame].Active = true;
            // Select Level is built grey; SelectButton treats a grey tint as disabled and steps
            // over it.
            interactiveTexts.Add(new InteractiveText("Select Level", new Vector2(viewport.TitleSafeArea.Center.X - ((font.MeasureString("Select Level").X / 2) * 0.8f) * 0.8f, viewport.TitleSafeArea.Bottom * 0.45f), Color.Gray, Color.Yellow, 0.15f, SelectionType.ChangeTint, -1, font, 0.8f, false));
            interactiveTexts.Add(new InteractiveText("Credits", new Vector2(viewport.TitleSafeArea.Center.X - ((font.MeasureString("Credits").X / 2) * 0.8f) * 0.8f, viewport.TitleSafeArea.Bottom * 0.55f), Color.White, Color.Yellow, 0.15f, SelectionType.ChangeTint, -1, font, 0.8f, false));
            interactiveTexts.Add(new InteractiveText("Purchase", new Vector2(viewport.TitleSafeArea.Center.X - ((font.MeasureString("Purchase").X / 2) * 0.8f) * 0.8f, viewport.TitleSafeArea.Bottom * 0.65f), Color.White, Color.Yellow, 0.15f, SelectionType.ChangeTint, -1, font, 0.8f, false));
            interactiveTexts.Add(new InteractiveText("Exit", new Vector2(viewport.TitleSafeArea.Center.X - ((font.MeasureString("Exit").X / 2) * 0.8f) * 0.8f, viewport.TitleSafeArea.Bottom * 0.75f), Color.White, Color.Yellow, 0.15f, SelectionType.ChangeTint, -1, font, 0.8f, false));

            selectedIndex = 0;
        }
        /// <summary>
        /// Values match the order the entries are added, so each one indexes interactiveTexts and
        /// selectedIndex.
        /// </summary>
        private enum Buttons
        {
            NewGame,
            SelectLevel,
            Credits,
            PurchaseGame,
            Exit
        }
        public override void Update(GamePadState gamePadState, GamePadState previousGamePadState)
        {
            // The count check makes this run once: Exit takes Purchase's height and position, then
            // Purchase is removed, leaving Exit at index 3.
            if (!Guide.IsTrialMode && interactiveTexts.Count == 5)
            {
                interactiveTexts[(int)Buttons.Exit].OriginalPosition = new Vector2(interactiveTexts[(int)Buttons.Exit].OriginalPosition.X, interactiveTexts[(int)Buttons.PurchaseGame].OriginalPosition.Y);
                interactiveTexts[(int)Buttons.Exit].Position = interactiveTexts[(int)Buttons.Exit].OriginalPosition;
                interactiveTexts.Remove(interactiveTexts[(int)Buttons.PurchaseGame]);
            }
            if (screenState == ScreenState.Active)
            {
                SelectButton(gamePadState, previousGamePadState);
                if (gamePadState.Buttons.A == ButtonState.Pressed && previousGamePadState.Buttons.A == ButtonState.Released)
                {
                    switch (selectedIndex)
                    {
                        case (int)Buttons.NewGame:
                            // Clears the join and wizard flags for all four slots and resets their
                            // prompts, then marks the player at playerIndex as joined with a
                            // blank, inactive prompt; levelSelected is reset to -1.
                            Game1.screenManager.ChangeScreen(this, Game1.screenManager.screens[(int)Screens.NewGame]);
                            Game1.gameState = GameState.NewGame;
                            Game1.levelSelected = -1;
                            for (int i = 0; i < 4; i++)
                            {
                                Game1.screenManager.pressStart[i] = false;
                                Game1.screenManager.wizard[i] = false;
                                Game1.screenManager.screens[(int)Screens.NewGame].InteractiveTexts[i].Text = "Press Start";
                                Game1.screenManager.screens[(int)Screens.NewGame].InteractiveTexts[i].Active = true;
                            }
                            Game1.screenManager.pressStart[Game1.screenManager.playerIndex] = true;
                            Game1.screenManager.screens[(int)Screens.NewGame].InteractiveTexts[Game1.screenManager.playerIndex].Text = "";
                            Game1.screenManager.screens[(int)Screens.NewGame].InteractiveTexts[Game1.screenManager.playerIndex].Active = false;
                            break;
                        case (int)Buttons.SelectLevel:
                            Game1.screenManager.ChangeScreen(this, Game1.screenManager.screens[(int)Screens.SelectLevel]);
                            break;
                        case (int)Buttons.Credits:
                            Game1.screenManager.ChangeScreen(this, Game1.screenManager.screens[(int)Screens.Credits]);
                            break;
                        // Once Purchase is removed, Exit sits at index 3 and lands here; outside
                        // trial mode this branch quits, which keeps Exit working.
                        case (int)Buttons.PurchaseGame:
                            if (Guide.IsTrialMode)
                            {
                                // Maps playerIndex 0 to 3 onto PlayerIndex; any other value, or no
                                // signed-in gamers, does nothing.
                                if (Gamer.SignedInGamers.Count > 0)
                                {
                                    switch (Game1.screenManager.playerIndex)
                                    {
                                        case 0:
                                            CheckSignIn(PlayerIndex.One);
                                            break;
                                        case 1:
                                            CheckSignIn(PlayerIndex.Two);
                                            break;
                                        case 2:
                                            CheckSignIn(PlayerIndex.Three);
                                            break;
                                        case 3:
                                            CheckSignIn(PlayerIndex.Four);
                                            break;
                                    }
                                }
                            }
                            else
                                Game1.quitPlz = true;
                            break;
                        case (int)Buttons.Exit:
                            Game1.quitPlz = true;
                            break;
                    }
                    // The select sound plays on every fresh A press, including presses that change
                    // nothing.
                    Game1.soundBank.PlayCue("MenuSelectSound");
                }
            }
            base.Update(gamePadState, previousGamePadState);
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
        void SelectButton(GamePadState gamePadState, GamePadState previousGamePadState)
        {
            iterations++;
            // Repeat delay is CHANGE_SELECTION_TIME over stick deflection beyond a 0.1 dead zone,
            // e.g. deflection 0.5 doubles it; the d-pad uses the base delay.
            if ((iterations >= CHANGE_SELECTION_TIME * (1 / -gamePadState.ThumbSticks.Left.Y) && gamePadState.ThumbSticks.Left.Y < -0.1f) || (iterations >= CHANGE_SELECTION_TIME && gamePadState.DPad.Down == ButtonState.Pressed))
            {
                iterations = 0;
                if (selectedIndex < interactiveTexts.Count - 1)
                {
                    selectedIndex++;
                    interactiveTexts[selectedIndex - 1].Active = false;
                    // A grey entry is stepped over by one extra index: down from New Game goes 0
                    // to 1, sees grey, and lands on 2; this holds only while the grey entry is
                    // neither first nor last.
                    if (interactiveTexts[selectedIndex].Tint == Color.Gray)
                        selectedIndex++;
                }
                else
                {
                    // Down from the last entry wraps to 0 and up from 0 wraps to the last; the old
                    // entry's Active flag is cleared before the new one is set below.
                    interactiveTexts[interactiveTexts.Count - 1].Active = false;
                    selectedIndex = 0;
                }
                Game1.soundBank.PlayCue("MenuSelectSound");
            }
            if ((iterations >= CHANGE_SELECTION_TIME * (1 / gamePadState.ThumbSticks.Left.Y) && gamePadState.ThumbSticks.Left.Y > 0.1f) || (iterations >= CHANGE_SELECTION_TIME && gamePadState.DPad.Up == ButtonState.Pressed))
            {
                iterations = 0;
                if (selectedIndex > 0)
                {
                    selectedIndex--;
                    interactiveTexts[selectedIndex + 1].Active = false;
                    // Up from Credits goes 2 to 1 and then to 0, skipping the grey entry the same
                    // way.
                    if (interactiveTexts[selectedIndex].Tint == Color.Gray)
                        selectedIndex--;
                }
                else
                {
                    interactiveTexts[0].Active = false;
                    selectedIndex = interactiveTexts.Count - 1;
                }
                Game1.soundBank.PlayCue("MenuSelectSound");
            }
            // Reactivating the chosen entry every call keeps the highlight on selectedIndex.
            interactiveTexts[selectedIndex].Active = true;
        }
        /// <summary>
        /// Opens the marketplace for the first signed-in gamer on that controller who is signed in
        /// to Live and may purchase content; otherwise nothing happens and no message is shown.
        /// </summary>
        void CheckSignIn(PlayerIndex playerIndex)
        {
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == playerIndex)
                {
                    if (gamer.IsSignedInToLive && gamer.Privileges.AllowPurchaseContent)
                    {
                        Guide.ShowMarketplace(playerIndex);
                        return;
                    }
                }
            }
        }

    }
}
