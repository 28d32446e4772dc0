/*
 * Presents the game-over menu with a fixed title and two choices, Retry and Return to Menu,
 * navigated by stick or D-pad with a repeat delay. Update first moves the highlight through
 * SelectButton, then acts on a fresh A press according to selectedIndex, whose values follow the
 * order the choices were added and the private Buttons enum. Retry resets every player's progress
 * and sets Game1.startPlz; Return to Menu switches the game state and restarts menu music. Showing
 * the screen stops game music at once.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Angry_Wizards
{
    class GameOver : Screen
    {
        /// <summary>
        /// Held outside interactiveTexts so it is never selectable and the list indices stay equal
        /// to the Buttons values.
        /// </summary>
        InteractiveText gameOver;
        /// <summary>
        /// Frames counted since the highlight last moved; SelectButton compares it with a delay.
        /// </summary>
        int iterations;

        public GameOver(Texture2D background, Viewport viewport, Texture2D black, SpriteFont font)
            : base(Transition.FadeOpacity, 100, new Picture(background, Vector2.Zero, 0.1f, 255), viewport, black)
        {
            gameOver = new InteractiveText("Game Over", new Vector2(
                viewport.TitleSafeArea.Center.X - font.MeasureString("Game Over").X / 2 * 0.8f * 1.1f, viewport.TitleSafeArea.Bottom * 0.25f), Color.White, Color.White, 0.15f, SelectionType.None, -1, font, 1.1f, true);
            interactiveTexts.Add(new InteractiveText("Retry", new Vector2(
                viewport.TitleSafeArea.Center.X - font.MeasureString("Retry").X / 2 * 0.8f * 0.8f, viewport.TitleSafeArea.Bottom * 0.45f), Color.White, Color.Yellow, 0.15f, SelectionType.ChangeTint, -1, font, 0.8f, false));
            // Retry starts highlighted, matching the selectedIndex of 0 set below.
            this.interactiveTexts[interactiveTexts.Count - 1].Active = true;

            interactiveTexts.Add(new InteractiveText("Return to Menu", new Vector2(
                viewport.TitleSafeArea.Center.X - font.MeasureString("Return to Menu").X / 2 * 0.8f * 0.8f, viewport.TitleSafeArea.Bottom * 0.55f), Color.White, Color.Yellow, 0.15f, SelectionType.ChangeTint, -1, font, 0.8f, false));
            this.selectedIndex = 0;

        }
        public override void Update(GamePadState gamePadState, GamePadState previousGamePadState)
        {
            if (this.screenState == ScreenState.Active)
            {
                SelectButton(gamePadState, previousGamePadState);
                if (gamePadState.Buttons.A == ButtonState.Pressed && previousGamePadState.Buttons.A == ButtonState.Released)
                {
                    switch (selectedIndex)
                    {
                        case ((int)Buttons.Retry):
                            Hide();
                            Game1.paused = false;
                            // Every player returns to starting values: five lives, level-one
                            // hitpoints and imps, full hitpoints, no gold or diamonds, no ice
                            // shield, and only the first spell enabled.
                            foreach (Player player in Game1.players)
                            {
                                player.Diamonds = 0;
                                player.Gold = 0;
                                player.HitpointsLevel = 1;
                                player.Hitpoints = player.MaxHitpoints;
                                player.IceShield = false;
                                player.Imps.Clear();
                                player.ImpsLevel = 1;
                                player.Lives = 5;
                                foreach (Spell spell in player.Spells)
                                {
                                    spell.CurrentLevel = 1;
                                    spell.Enabled = false;
                                }
                                player.Spells[0].Enabled = true;
                            }
                            Game1.startPlz = true;
                            break;
                        case ((int)Buttons.ReturnToMenu):
                            Hide();
                            Game1.gameState = GameState.Menu;
                            Game1.screenManager.screens[(int)Screens.MainMenu].Show();
                            Game1.menuMusicCue = Game1.soundBank.GetCue("MenuMusic");
                            Game1.menuMusicCue.Play();
                            break;
                    }
                    // Played after either branch, so any fresh A press gives the selection sound.
                    Game1.soundBank.PlayCue("MenuSelectSound");
                }
            }
            base.Update(gamePadState, previousGamePadState);
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            // The title disappears as soon as hiding starts, while base.Draw still runs for the
            // choices.
            if (this.screenState != ScreenState.Hiding)
                gameOver.Draw(spriteBatch);
            base.Draw(spriteBatch);
        }
        //Buttons
        private enum Buttons
        {
            Retry,
            ReturnToMenu
        }
        private void SelectButton(GamePadState gamePadState, GamePadState previousGamePadState)
        {
            // A stick pushed past the 0.1 dead zone moves the highlight after
            // CHANGE_SELECTION_TIME / |Y| frames, so a full push repeats fastest: at Y = -0.5 the
            // wait is twice CHANGE_SELECTION_TIME. The D-pad always waits CHANGE_SELECTION_TIME.
            // Float division means a centred stick gives infinity instead of throwing, and the
            // dead-zone test rejects it.
            iterations++;
            //Move down
            if ((iterations >= CHANGE_SELECTION_TIME * (1 / (-gamePadState.ThumbSticks.Left.Y))
                && gamePadState.ThumbSticks.Left.Y < -0.1)
                || iterations >= CHANGE_SELECTION_TIME && (gamePadState.DPad.Down == ButtonState.Pressed))
            {
                iterations = 0;
                // Moving down past the last item wraps to the first; either way the item being
                // left is deactivated.
                if (this.selectedIndex < this.interactiveTexts.Count() - 1)
                {
                    this.selectedIndex++;
                    this.interactiveTexts[this.selectedIndex - 1].Active = false;
                }
                else
                {
                    this.interactiveTexts[this.interactiveTexts.Count() - 1].Active = false;
                    this.selectedIndex = 0;
                }
                Game1.soundBank.PlayCue("MenuSelectSound");
            }
            //Move up
            if ((iterations >= CHANGE_SELECTION_TIME * (1 / gamePadState.ThumbSticks.Left.Y)
                && gamePadState.ThumbSticks.Left.Y > 0.1)
                || iterations >= CHANGE_SELECTION_TIME && (gamePadState.DPad.Up == ButtonState.Pressed))
            {
                iterations = 0;
                if (this.selectedIndex > 0)
                {
                    this.selectedIndex--;
                    this.interactiveTexts[this.selectedIndex + 1].Active = false;
                }
                else
                {
                    this.interactiveTexts[0].Active = false;
                    this.selectedIndex = this.interactiveTexts.Count() - 1;
                }
                Game1.soundBank.PlayCue("MenuSelectSound");
            }
            // Re-activated after both checks so the current choice is highlighted whether or not
            // it moved this frame.
            this.interactiveTexts[this.selectedIndex].Active = true;
        }
        public override void Show()
        {
            // The cue is stopped immediately rather than faded, before the base class shows the
            // screen.
            Game1.gameMusicCue.Stop(AudioStopOptions.Immediate);
            base.Show();
        }
    }
}
