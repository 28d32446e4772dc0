/*
 * Shows the end-of-game screen with two fixed messages and a selectable "Return to Menu" entry
 * over a fading background. Pressing A while the screen is active hides it, returns the game to
 * the menu state, starts the menu music and saves. The base Screen update runs on every call, so
 * transitions keep playing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Angry_Wizards
{
    class GameEnd : Screen
    {
        public GameEnd(Texture2D background, Viewport viewport, Texture2D black, SpriteFont font)
            : base(Transition.FadeOpacity, 100, new Picture(background, Vector2.Zero, 0.1f, 255), viewport, black)
        {
            // Each text is centred on the title-safe area by subtracting half its measured width,
            // scaled by 0.8 and by the text's own scale passed later in the call.
            interactiveTexts.Add(new InteractiveText("You beat the game!", new Vector2(viewport.TitleSafeArea.Center.X - font.MeasureString("You beat the game!").X / 2f * 0.8f * 1.1f, viewport.TitleSafeArea.Top), Color.White, Color.White, 0.15f, SelectionType.None, -1, font, 1.1f, false));
            interactiveTexts.Add(new InteractiveText("You rock!", new Vector2(viewport.TitleSafeArea.Center.X - font.MeasureString("You rock!").X / 2f * 0.8f * 0.8f, viewport.TitleSafeArea.Bottom * (1f / 4f)), Color.White, Color.White, 0.15f, SelectionType.None, -1, font, 0.8f, false));
            interactiveTexts.Add(new InteractiveText("Return to Menu", new Vector2(viewport.TitleSafeArea.Center.X - font.MeasureString("Return to Menu").X / 2f * 0.8f * 0.8f, viewport.TitleSafeArea.Bottom * (11f / 20f)), Color.White, Color.Yellow, 0.15f, SelectionType.ChangeTint, -1, font, 0.8f, false));
            // Only the third entry, the one built with ChangeTint and Yellow, is made active.
            interactiveTexts[2].Active = true;
        }

        public override void Update(GamePadState gamePadState, GamePadState previousGamePadState)
        {
            if (screenState == ScreenState.Active)
            {
                // If the main menu's second entry still has a gray OldTint, both its tints are
                // reset to white before the menu is shown again.
                if (Game1.screenManager.screens[(int)Screens.MainMenu].InteractiveTexts[1].OldTint == Color.Gray)
                {
                    Game1.screenManager.screens[(int)Screens.MainMenu].InteractiveTexts[1].OldTint = Color.White;
                    Game1.screenManager.screens[(int)Screens.MainMenu].InteractiveTexts[1].Tint = Color.White;
                }
                // Acts only on the press edge: A is down now and was up in the previous state, so
                // a held button fires once.
                if (gamePadState.Buttons.A == ButtonState.Pressed && previousGamePadState.Buttons.A == ButtonState.Released)
                {
                    Hide();
                    Game1.gameState = GameState.Menu;
                    Game1.screenManager.screens[(int)Screens.MainMenu].Show();
                    Game1.menuMusicCue = Game1.soundBank.GetCue("MenuMusic");
                    Game1.menuMusicCue.Play();
                    Game1.soundBank.PlayCue("MenuSelectSound");
                    // Saving is part of leaving this screen.
                    Game1.SaveData();
                }
            }

            base.Update(gamePadState, previousGamePadState);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }
}
