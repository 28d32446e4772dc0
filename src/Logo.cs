/*
 * First screen shown. It fades in from black over 250 updates and then counts 100 more updates
 * while Active. After that it asks the shared screen manager to change to the Splash screen and
 * sets the splash game state. The countdown runs only in the Active state, so the fade-in time is
 * not counted.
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
    class Logo : Screen
    {
        int iterations;

        public Logo(Texture2D background, Viewport viewport, Texture2D black)
            : base(Transition.FadeToBlack, 250, new Picture(background, Vector2.Zero, 0.1f, 255), viewport, black)
        {
            iterations = 100;
        }

        public override void Update(GamePadState gamePadState, GamePadState previousGamePadState)
        {
            if (screenState == ScreenState.Active)
            {
                iterations--;
                if (iterations <= 0)
                {
                    Game1.screenManager.ChangeScreen(this, Game1.screenManager.screens[(int)Screens.Splash]);
                    Game1.gameState = GameState.SplashScreen;
                }
            }

            base.Update(gamePadState, previousGamePadState);
        }
    }
}
