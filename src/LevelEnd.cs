/*
 * Runs the menu shown between levels. Each active frame it first removes every player with no
 * lives left and hides that player's HUD slot. It then moves the highlight and, on a fresh A
 * press, acts on the selected index: next level, the upgrades screen for the first remaining
 * player, or the main menu. Choice indices come from the order of the four texts added in the
 * constructor, which matches the private Buttons enum.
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
    class LevelEnd : Screen
    {
        /// <summary>
        /// Frames since the highlight last moved, reset by each move in SelectButton.
        /// </summary>
        int iterations;

        /// <summary>
        /// Layout uses the titleSafeArea argument, not viewport.TitleSafeArea; the viewport goes
        /// only to the base class.
        /// </summary>
        public LevelEnd(Texture2D background, Rectangle titleSafeArea, SpriteFont font, Viewport viewport, Texture2D black)
            : base(Transition.FadeOpacity, 100, new Picture(background, Vector2.Zero, 0.1f, 255), viewport, black)
        {
            interactiveTexts.Add(new InteractiveText("Next Level", new Vector2(
                titleSafeArea.Center.X - font.MeasureString("Next Level").X / 2 * 0.8f * 0.8f, titleSafeArea.Bottom * 0.35f), Color.White, Color.Yellow, 0.15f, SelectionType.ChangeTint, 100, font, 0.8f, false));
            interactiveTexts.Add(new InteractiveText("Upgrades", new Vector2(
                titleSafeArea.Center.X - font.MeasureString("Upgrades").X / 2 * 0.8f * 0.8f, titleSafeArea.Bottom * 0.45f), Color.White, Color.Yellow, 0.15f, SelectionType.ChangeTint, 100, font, 0.8f, false));
            interactiveTexts.Add(new InteractiveText("Drop Out", new Vector2(
                titleSafeArea.Center.X - font.MeasureString("Drop Out").X / 2 * 0.8f * 0.8f, titleSafeArea.Bottom * 0.55f), Color.White, Color.Yellow, 0.15f, SelectionType.ChangeTint, -1, font, 0.8f, false));
            interactiveTexts.Add(new InteractiveText("Return to Menu", new Vector2(
                titleSafeArea.Center.X - font.MeasureString("Return to Menu").X / 2 * 0.8f * 0.8f, titleSafeArea.Bottom * 0.65f), Color.White, Color.Yellow, 0.15f, SelectionType.ChangeTint, -1, font, 0.8f, false));
            // Upgrades, not the first item, starts highlighted; casting the enum to an index
            // depends on the add order above.
            this.interactiveTexts[(int)Buttons.Upgrades].Active = true;
            this.selectedIndex = (int)Buttons.Upgrades;
        }
        public override void Update(GamePadState gamePadState, GamePadState previousGamePadState)
        {
            if (this.screenState == ScreenState.Active)
            {
                // Walks the list from the end so that, if RemovePlayer takes the player out of
                // Game1.players, the indices still to visit do not shift.
                for (int i = Game1.players.Count - 1; i >= 0; i--)
                {
                    if (Game1.players[i].Lives <= 0)
                    {
                        // Checks the four HUD slots; the slot whose assigned gamepad belongs to
                        // the eliminated player has all seven of its elements made fully
                        // transparent.
                        for (int j = 3; j >= 0; j--)
                        {
                            //If the player using the wizard is the one to hide
                            if (Game1.interfaceGamePadIndex[j] == Game1.players[i].PlayerIndex)
                            {
                                Game1.wizardIcons[j].Opacity = 0;
                                Game1.wizardHP[j].Opacity = 0;
                                Game1.wizardPlayerName[j].Opacity = 0;
                                Game1.wizardGoldCoins[j].Opacity = 0;
                                Game1.wizardGoldCoinsText[j].Opacity = 0;
                                Game1.wizardDiamonds[j].Opacity = 0;
                                Game1.wizardDiamondsText[j].Opacity = 0;
                            }
                        }
                        Game1.RemovePlayer(Game1.players[i]);
                    }
                }


                SelectButton(gamePadState, previousGamePadState);
                if (gamePadState.Buttons.A == ButtonState.Pressed && previousGamePadState.Buttons.A == ButtonState.Released)
                {
                    switch (selectedIndex)
                    {
                        // Hides this menu before changing level, then calls Game1.Pause and
                        // resumes the existing game music cue rather than fetching a new one.
                        case ((int)Buttons.NextLevel):
                            Hide();
                            Game1.ChangeLevel();
                            Game1.Pause();
                            Game1.gameMusicCue.Resume();
                            break;
                        case ((int)Buttons.Upgrades):
                            // The upgrades screen gets the PlayerIndex of the first player in the
                            // list, read after the removals above in this same frame.
                            Game1.screenManager.ChangeScreen(this, Game1.screenManager.screens[(int)Screens.Upgrades1]);
                            Game1.screenManager.playerIndex = Game1.players[0].PlayerIndex;
                            break;
                        case ((int)Buttons.ReturnToMenu):
                            Hide();
                            // The main menu is shown directly rather than through ChangeScreen,
                            // and a new menu music cue is fetched and played.
                            Game1.gameState = GameState.Menu;
                            Game1.screenManager.screens[(int)Screens.MainMenu].Show();
                            Game1.menuMusicCue = Game1.soundBank.GetCue("MenuMusic");
                            Game1.menuMusicCue.Play();
                            break;
                    }
                    // Plays for any fresh A press, whatever is selected.
                    Game1.soundBank.PlayCue("MenuSelectSound");
                }
            }
            base.Update(gamePadState, previousGamePadState);
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
        //Buttons
        private enum Buttons
        {
            NextLevel,
            Upgrades,
            DropOut,
            ReturnToMenu
        }
        /// <summary>
        /// Vertical stick input waits CHANGE_SELECTION_TIME divided by the stick's magnitude, so at
        /// Y = 0.25 the highlight moves every four times CHANGE_SELECTION_TIME frames and at full
        /// tilt every CHANGE_SELECTION_TIME. Values within 0.1 of centre are ignored, and the D-pad
        /// uses the plain delay.
        /// </summary>
        private void SelectButton(GamePadState gamePadState, GamePadState previousGamePadState)
        {
            iterations++;
            //Move down
            if ((iterations >= CHANGE_SELECTION_TIME * (1 / (-gamePadState.ThumbSticks.Left.Y))
                && gamePadState.ThumbSticks.Left.Y < -0.1)
                || iterations >= CHANGE_SELECTION_TIME && (gamePadState.DPad.Down == ButtonState.Pressed))
            {
                iterations = 0;
                // Stepping down from Return to Menu wraps to Next Level, and stepping up from Next
                // Level wraps to Return to Menu; the item left behind is deactivated.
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
            // Setting the current item active after both checks keeps the highlight on it each
            // frame, moved or not.
            this.interactiveTexts[this.selectedIndex].Active = true;
        }

    }
}
