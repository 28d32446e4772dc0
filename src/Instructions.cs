/*
 * Lays out a static instructions page of headings, controller pictures, key and exit images and a
 * flashing continue prompt, all placed relative to the title safe area. On a fresh A press it
 * hides itself, unpauses the game and starts a new game music cue.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Angry_Wizards
{
    class Instructions : Screen
    {
        public Instructions(Texture2D background, Viewport viewport, Texture2D black, SpriteFont font)
            : base(Transition.FadeOpacity, 50, new Picture(background, Vector2.Zero, 0.1f, 255), viewport, black)
        {
            // Headings are centred as half of width × 0.8 × scale. Rules sits 20 pixels below the
            // bottom of the fourth control row, since 175 + 25 is measured against the rows' start
            // of 180.
            interactiveTexts.Add(new InteractiveText("Instructions", new Vector2(
                viewport.TitleSafeArea.Center.X - font.MeasureString("Instructions").X/ 2 * 0.8f * 1.1f, viewport.TitleSafeArea.Top), Color.White, Color.White, 0.15f, SelectionType.None, -1, font, 1.1f, false));
            interactiveTexts.Add(new InteractiveText("Controls", new Vector2(
                viewport.TitleSafeArea.Center.X - font.MeasureString("Controls").X / 2 * 0.8f * 0.8f, viewport.TitleSafeArea.Top + 100), Color.White, Color.White, 0.15f, SelectionType.None, -1, font, 0.8f, false));
            interactiveTexts.Add(new InteractiveText("Rules", new Vector2(
                viewport.TitleSafeArea.Center.X - font.MeasureString("Rules").X / 2 * 0.8f * 0.8f, viewport.TitleSafeArea.Top + 175 + 4 * Game1.leftStick.Height + 25), Color.White, Color.White, 0.15f, SelectionType.None, -1, font, 0.8f, false));
            // The four control pictures share one left edge and are stacked one leftStick.Height
            // apart from 180 pixels below the safe-area top, so the leftStick size sets the step
            // for every row.
            this.pictures.Add(new Picture(Game1.leftStick, new Vector2(
                viewport.TitleSafeArea.Center.X - Game1.leftStick.Width*2, viewport.TitleSafeArea.Top + 180), 0.15f, 255));
            pictures.Add(new Picture(Game1.rightStick, new Vector2(
                viewport.TitleSafeArea.Center.X - Game1.leftStick.Width * 2, viewport.TitleSafeArea.Top + 180 + Game1.leftStick.Height), 0.15f, 255));
            pictures.Add(new Picture(Game1.rightTrigger, new Vector2(
                viewport.TitleSafeArea.Center.X - Game1.leftStick.Width * 2, viewport.TitleSafeArea.Top + 180 + 2*Game1.leftStick.Height), 0.15f, 255));
            pictures.Add(new Picture(Game1.leftTrigger, new Vector2(
                viewport.TitleSafeArea.Center.X - Game1.leftStick.Width * 2, viewport.TitleSafeArea.Top + 180 + 3 * Game1.leftStick.Height), 0.15f, 255));
            // The key image starts 105 pixels below the control rows, and the exit image sits one
            // keyInstructions height lower.
            pictures.Add(new Picture(Game1.keyInstructions, new Vector2(
                viewport.TitleSafeArea.Center.X - Game1.leftStick.Width * 2, viewport.TitleSafeArea.Top + 180 + 4 * Game1.leftStick.Height + 105), 0.15f, 255));
            pictures.Add(new Picture(Game1.exit, new Vector2(
                viewport.TitleSafeArea.Center.X - Game1.leftStick.Width * 2, viewport.TitleSafeArea.Top + 180 + 4 * Game1.leftStick.Height + 105 + Game1.keyInstructions.Height), 0.15f, 255));
            // The prompt is centred on its own width and placed 10 pixels below the point one
            // keyInstructions height under the exit image's top.
            interactivePictures.Add(new InteractivePicture(Game1.AContinueWhite,
                new Vector2(viewport.TitleSafeArea.Center.X - Game1.AContinueWhite.Width / 2, viewport.TitleSafeArea.Top + 180 + 4 * Game1.leftStick.Height + 105 + Game1.keyInstructions.Height * 2 + 10),
                null, null, Vector2.Zero, SelectionType.OpacityFlash, 0.15f, 60, Color.White, Color.White));
            // The prompt is the only interactive element and is marked active once here.
            this.interactivePictures[0].Active = true;
            this.background.Bounds = viewport.TitleSafeArea;
        }
        public override void Update(GamePadState gamePadState, GamePadState previousGamePadState)
        {
            if (this.screenState == ScreenState.Active)
            {
                if (gamePadState.Buttons.A == ButtonState.Pressed && previousGamePadState.Buttons.A == ButtonState.Released)
                {
                    // A new cue is fetched each time because an XACT cue that has been played
                    // cannot be played again; GameOver.Show later stops this same
                    // Game1.gameMusicCue.
                    this.Hide();
                    Game1.paused = false;
                    Game1.gameMusicCue = Game1.soundBank.GetCue("GameMusic");
                    Game1.gameMusicCue.Play();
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
