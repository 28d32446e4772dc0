/*
 * Pause menu screen that uses the FadeOpacity transition over a background picture and offers
 * three centred entries. While the screen is active, each Update first moves the highlight with
 * the left stick or d-pad, then acts on a fresh press of A: Continue hides the screen, calls
 * Game1.Pause and resumes the game music, while Return to Menu hides it, sets the game state to
 * Menu, shows the main menu and starts a new menu music cue.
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
    class GamePause : Screen
    {
        /// <summary>
        /// Update calls since the highlight last moved; it sets the repeat delay for held input.
        /// </summary>
        int iterations;
        public GamePause(Texture2D background, Rectangle titleSafeArea, SpriteFont font, Viewport viewport, Texture2D black)
            : base(Transition.FadeOpacity, 15, new Picture(background, Vector2.Zero, 0.1f, 255), viewport, black)
        {
            // Centres the text in the title-safe area after scaling its measured width by 0.8
            // twice, e.g. Left 64, Right 1216 and width 200 give x = (1280 - 128) / 2 = 576; rows
            // sit at 35, 45 and 55 percent of the safe area's bottom.
            interactiveTexts.Add(new InteractiveText("Continue", new Vector2((titleSafeArea.Right + titleSafeArea.Left - font.MeasureString("Continue").X * 0.8f * 0.8f) / 2, titleSafeArea.Bottom * 0.35f), Color.White, Color.Yellow, 0.15f, SelectionType.ChangeTint, -1, font, 0.8f, false));
            // Continue starts with the highlight.
            interactiveTexts[0].Active = true;
            interactiveTexts.Add(new InteractiveText("Drop Out", new Vector2((titleSafeArea.Right + titleSafeArea.Left - font.MeasureString("Drop Out").X * 0.8f * 0.8f) / 2, titleSafeArea.Bottom * 0.45f), Color.White, Color.Yellow, 0.15f, SelectionType.ChangeTint, -1, font, 0.8f, false));
            interactiveTexts.Add(new InteractiveText("Return to Menu", new Vector2((titleSafeArea.Right + titleSafeArea.Left - font.MeasureString("Return to Menu").X * 0.8f * 0.8f) / 2, titleSafeArea.Bottom * 0.55f), Color.White, Color.Yellow, 0.15f, SelectionType.ChangeTint, -1, font, 0.8f, false));
        }
        public override void Update(GamePadState gamePadState, GamePadState previousGamePadState)
        {
            if (screenState == ScreenState.Active)
            {
                SelectButton(gamePadState, previousGamePadState);
                // Comparing with the previous state acts only on the call where A goes down, so
                // holding A fires once.
                if (gamePadState.Buttons.A == ButtonState.Pressed && previousGamePadState.Buttons.A == ButtonState.Released)
                {
                    switch (selectedIndex)
                    {
                        case 0:
                            Hide();
                            Game1.Pause();
                            Game1.gameMusicCue.Resume();
                            break;
                        case 2:
                            Hide();
                            Game1.gameState = GameState.Menu;
                            Game1.screenManager.screens[(int)Screens.MainMenu].Show();
                            Game1.menuMusicCue = Game1.soundBank.GetCue("MenuMusic");
                            Game1.menuMusicCue.Play();
                            break;
                    }
                    // The select sound plays on every fresh A press, whatever the selection.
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
            // The stick waits CHANGE_SELECTION_TIME divided by its deflection, so full tilt
            // repeats every CHANGE_SELECTION_TIME calls and half tilt every twice that, with 0.1
            // as dead zone; the d-pad always uses the base delay.
            if ((iterations >= CHANGE_SELECTION_TIME * (1 / -gamePadState.ThumbSticks.Left.Y) && gamePadState.ThumbSticks.Left.Y < -0.1f) || (iterations >= CHANGE_SELECTION_TIME && gamePadState.DPad.Down == ButtonState.Pressed))
            {
                iterations = 0;
                // Moving past the last entry wraps to the first; the old entry is deactivated in
                // both branches.
                if (selectedIndex < interactiveTexts.Count - 1)
                {
                    selectedIndex++;
                    interactiveTexts[selectedIndex - 1].Active = false;
                }
                else
                {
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
                }
                else
                {
                    interactiveTexts[0].Active = false;
                    selectedIndex = interactiveTexts.Count - 1;
                }
                Game1.soundBank.PlayCue("MenuSelectSound");
            }
            // Reactivating the chosen entry after any move makes the highlight follow
            // selectedIndex.
            interactiveTexts[selectedIndex].Active = true;
        }
    }
}
