/*
 * Title screen that fades in from black over 100 updates and shows one flashing Press Start text.
 * It handles no input; Update and Draw just pass through to Screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace Angry_Wizards
{
    class Splash : Screen
    {
        public Splash(Texture2D background, Viewport viewport, Texture2D black, SpriteFont font)
            : base(Transition.FadeToBlack, 100, new Picture(background, Vector2.Zero, 0.1f, 255), viewport, black)
        {
            // X centres the text using its measured width times 0.8, the default scale that
            // OpacityFlash never changes; Y is 80% of the safe area's bottom.
            interactiveTexts.Add(new InteractiveText("Press Start", new Vector2(viewport.TitleSafeArea.Center.X - font.MeasureString("Press Start").X / 2 * 0.8f * 1f, viewport.TitleSafeArea.Bottom * 0.8f), Color.Black, Color.Black, 0.15f, SelectionType.OpacityFlash, 50, font, 1f, false));
            interactiveTexts[0].Active = true;
        }

        public override void Update(GamePadState gamePadState, GamePadState previousGamePadState)
        {

            base.Update(gamePadState, previousGamePadState);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }
}
