/*
 * Builds the player-join screen for up to four gamepad slots, one quadrant each. Each quadrant
 * holds a flashing "Press Start" text plus a fire and an ice wizard picture, both starting
 * transparent. Each Update shows the picture matching a slot's entry in Game1.screenManager.wizard
 * once that slot's pressStart flag is set. Pressing A creates a Player for each joined slot, then
 * switches to the empty screen and unpauses; B or Back returns to the main menu.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Angry_Wizards
{
    class NewGame : Screen
    {
        public NewGame(Texture2D background, Viewport viewport, Texture2D black, SpriteFont font)
            : base(Transition.SlideComponents, 100, new Picture(background, Vector2.Zero, 0.1f, 255), viewport, black)
        {
            // Quadrant centres lie at 1/4 and 3/4 of the viewport width and height. Slot order is
            // top-left, top-right, bottom-left, bottom-right, matching index i in Update.
            interactiveTexts.Add(new InteractiveText("Press Start", new Vector2(viewport.Bounds.Right * (1f / 4f) - font.MeasureString("Press Start").X / 2f * 0.8f * 0.8f, viewport.Bounds.Bottom * (1f / 4) - font.MeasureString("Press Start").Y / 2f * 0.8f * 0.8f), Color.Black, Color.Black, 0.15f, SelectionType.OpacityFlash, 50, font, 0.8f, false));
            interactiveTexts.Last().Active = true;
            interactiveTexts.Add(new InteractiveText("Press Start", new Vector2(viewport.Bounds.Right * (3f / 4f) - font.MeasureString("Press Start").X / 2f * 0.8f * 0.8f, viewport.Bounds.Bottom * (1f / 4) - font.MeasureString("Press Start").Y / 2f * 0.8f * 0.8f), Color.Black, Color.Black, 0.15f, SelectionType.OpacityFlash, 50, font, 0.8f, false));
            interactiveTexts.Last().Active = true;
            interactiveTexts.Add(new InteractiveText("Press Start", new Vector2(viewport.Bounds.Right * (1f / 4f) - font.MeasureString("Press Start").X / 2f * 0.8f * 0.8f, viewport.Bounds.Bottom * (3f / 4) - font.MeasureString("Press Start").Y / 2f * 0.8f * 0.8f), Color.Black, Color.Black, 0.15f, SelectionType.OpacityFlash, 50, font, 0.8f, false));
            interactiveTexts.Last().Active = true;
            interactiveTexts.Add(new InteractiveText("Press Start", new Vector2(viewport.Bounds.Right * (3f / 4f) - font.MeasureString("Press Start").X / 2f * 0.8f * 0.8f, viewport.Bounds.Bottom * (3f / 4) - font.MeasureString("Press Start").Y / 2f * 0.8f * 0.8f), Color.Black, Color.Black, 0.15f, SelectionType.OpacityFlash, 50, font, 0.8f, false));
            interactiveTexts.Last().Active = true;

            // Pictures 0 to 3 are the fire wizard for each slot and 4 to 7 the ice wizard, so
            // Update addresses slot i as pictures[i] and pictures[i + 4]. All start at opacity 0.
            pictures.Add(new Picture(Game1.fireWizard_NG, new Vector2((viewport.Bounds.Right * 1f / 4f) - Game1.fireWizard_NG.Width/2, (viewport.Bounds.Bottom * 1f / 4f) - Game1.fireWizard_NG.Height/2), 0.15f, 0));
            pictures.Add(new Picture(Game1.fireWizard_NG, new Vector2((viewport.Bounds.Right * 3f / 4f) - Game1.fireWizard_NG.Width / 2, (viewport.Bounds.Bottom * 1f / 4f) - Game1.fireWizard_NG.Height / 2), 0.15f, 0));
            pictures.Add(new Picture(Game1.fireWizard_NG, new Vector2((viewport.Bounds.Right * 1f / 4f) - Game1.fireWizard_NG.Width / 2, (viewport.Bounds.Bottom * 3f / 4f) - Game1.fireWizard_NG.Height / 2), 0.15f, 0));
            pictures.Add(new Picture(Game1.fireWizard_NG, new Vector2((viewport.Bounds.Right * 3f / 4f) - Game1.fireWizard_NG.Width / 2, (viewport.Bounds.Bottom * 3f / 4f) - Game1.fireWizard_NG.Height / 2), 0.15f, 0));

            pictures.Add(new Picture(Game1.iceWizard_NG, new Vector2((viewport.Bounds.Right * 1f / 4f) - Game1.fireWizard_NG.Width / 2, (viewport.Bounds.Bottom * 1f / 4f) - Game1.fireWizard_NG.Height / 2), 0.15f, 0));
            pictures.Add(new Picture(Game1.iceWizard_NG, new Vector2((viewport.Bounds.Right * 3f / 4f) - Game1.fireWizard_NG.Width / 2, (viewport.Bounds.Bottom * 1f / 4) - Game1.fireWizard_NG.Height / 2), 0.15f, 0));
            pictures.Add(new Picture(Game1.iceWizard_NG, new Vector2((viewport.Bounds.Right * 1f / 4f) - Game1.fireWizard_NG.Width / 2, (viewport.Bounds.Bottom * 3f / 4) - Game1.fireWizard_NG.Height / 2), 0.15f, 0));
            pictures.Add(new Picture(Game1.iceWizard_NG, new Vector2((viewport.Bounds.Right * 3f / 4f) - Game1.fireWizard_NG.Width / 2, (viewport.Bounds.Bottom * 3f / 4) - Game1.fireWizard_NG.Height / 2), 0.15f, 0));

            // The continue prompt sits at the bottom-left of the title-safe area, raised by its
            // own height.
            interactivePictures.Add(new InteractivePicture(Game1.AContinue, new Vector2(viewport.TitleSafeArea.Left, viewport.TitleSafeArea.Bottom - Game1.AContinue.Height), null, null, Vector2.Zero, SelectionType.OpacityFlash, 0.15f, 70, Color.White, Color.White));
            interactivePictures[0].Active = true;
        }

        public override void Update(GamePadState gamePadState, GamePadState previousGamePadState)
        {
            if (screenState == ScreenState.Active)
            {
                // B and Back both use the press edge, so holding either one fires once.
                if ((gamePadState.Buttons.B == ButtonState.Pressed && previousGamePadState.Buttons.B == ButtonState.Released)
                    || (gamePadState.Buttons.Back == ButtonState.Pressed && previousGamePadState.Buttons.Back == ButtonState.Released))
                {
                    Game1.screenManager.ChangeScreen(this, Game1.screenManager.screens[(int)Screens.MainMenu]);
                }
                if (gamePadState.Buttons.A == ButtonState.Pressed && previousGamePadState.Buttons.A == ButtonState.Released)
                {
                    // The list is rebuilt from scratch on each start; if no slot has joined, it
                    // stays empty.
                    Game1.players.Clear();

                    for (int i = 0; i < 4; i++)
                    {
                        if (Game1.screenManager.pressStart[i])
                        {
                            // wizard[i] true picks an ice wizard and false a fire wizard.
                            // levelSelected -1 picks the plain name and any other value the Uber
                            // one. The slot number i is passed on as the player's index.
                            if (Game1.screenManager.wizard[i])
                                if (Game1.levelSelected == -1)
                                    Game1.players.Add(new Player("IceWizard", i));
                                else
                                    Game1.players.Add(new Player("UberIceWizard", i));
                            else
                                if (Game1.levelSelected == -1)
                                    Game1.players.Add(new Player("FireWizard", i));
                                else
                                    Game1.players.Add(new Player("UberFireWizard", i));
                        }
                    }
                    Game1.startPlz = true;
                    Game1.screenManager.ChangeScreen(this, Game1.screenManager.screens[(int)Screens.EmptyScreen]);
                    Game1.paused = false;
                }
            }

            // Runs on every call, even when the screen is not active, so the pictures follow the
            // join and wizard flags during transitions too. A joined slot shows exactly one of its
            // two pictures; an unjoined slot shows neither.
            for (int i = 0; i < 4; i++)
                if (Game1.screenManager.pressStart[i])
                {
                    if (Game1.screenManager.wizard[i])
                    {
                        pictures[i + 4].Opacity = 255;
                        pictures[i].Opacity = 0;
                    }
                    else
                    {
                        pictures[i + 4].Opacity = 0;
                        pictures[i].Opacity = 255;
                    }
                }
                else
                {
                    pictures[i + 4].Opacity = 0;
                    pictures[i].Opacity = 0;
                }

            base.Update(gamePadState, previousGamePadState);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }
}
