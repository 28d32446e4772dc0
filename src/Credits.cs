/*
 * Shows a static credits screen of four centred, non-selectable black text lines over a
 * background, with a sliding transition, and returns to the main menu when B or Back is newly
 * pressed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Angry_Wizards
{
    class Credits : Screen
    {
        public Credits(Texture2D background, Viewport viewport, Texture2D black, SpriteFont font)
            : base(Transition.SlideComponents, 100, new Picture(background, Vector2.Zero, 0.1f, 255), viewport, black)
        {
            // Each line is centred by subtracting half its drawn width, which is the measured
            // width times 0.8 times the scale passed later. For a 200-pixel measurement at scale
            // 0.9 the shift is 200 × 0.8 × 0.9 / 2 = 72. Heights are fractions of the safe area's
            // bottom edge.
            interactiveTexts.Add(new InteractiveText("Graphics, Programming and Design", new Vector2(
                viewport.TitleSafeArea.Center.X - font.MeasureString("Graphics, Programming and Design").X * 0.8f / 2, viewport.TitleSafeArea.Bottom * 0.35f), Color.Black, Color.Black, 0.15f, SelectionType.None, -1, font, 1f, false));
            interactiveTexts.Add(new InteractiveText("Alex Marlowe", new Vector2(
                viewport.TitleSafeArea.Center.X - font.MeasureString("Alex Marlowe").X * 0.8f * 0.9f / 2, viewport.TitleSafeArea.Bottom * 0.45f), Color.Black, Color.Black, 0.15f, SelectionType.None, -1, font, 0.9f, false));
            interactiveTexts.Add(new InteractiveText("Music", new Vector2(
                viewport.TitleSafeArea.Center.X - font.MeasureString("Music").X * 0.8f / 2, viewport.TitleSafeArea.Bottom * 0.6f), Color.Black, Color.Black, 0.15f, SelectionType.None, -1, font, 1f, false));
            interactiveTexts.Add(new InteractiveText("Jamie Marlowe", new Vector2(
                viewport.TitleSafeArea.Center.X - font.MeasureString("Jamie Marlowe").X * 0.8f * 0.9f / 2, viewport.TitleSafeArea.Bottom * 0.7f), Color.Black, Color.Black, 0.15f, SelectionType.None, -1, font, 0.9f, false));
        }

        public override void Update(GamePadState gamePadState, GamePadState previousGamePadState)
        {
            if (this.screenState == ScreenState.Active)
            {
                // A press counts only on the frame the button goes from released to pressed, so
                // holding it does not fire again; input is ignored unless the screen is Active.
                if ((gamePadState.Buttons.B == ButtonState.Pressed && previousGamePadState.Buttons.B == ButtonState.Released )||
                    (gamePadState.Buttons.Back == ButtonState.Pressed && previousGamePadState.Buttons.Back == ButtonState.Released))
                {
                    Game1.screenManager.ChangeScreen(this, Game1.screenManager.screens[(int)Screens.MainMenu]);
                }
            }
            // Runs every frame whatever the state, so transitions keep advancing.
            base.Update(gamePadState, previousGamePadState);
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }
}
