/*
 * Lets a player pick one of thirty levels from a six-by-five grid of numbered tiles. The tiles
 * live in a private array indexed [column, row], the numbers in the base class's interactiveTexts,
 * and the cursor is the pair selectedI, selectedJ. Each active frame Update sends B or Back to the
 * main menu, and A records Game1.levelSelected and opens the new-game screen; it then moves the
 * cursor and refreshes which tile is active. Draw shifts tiles by the screen's Offset for the
 * sliding transition.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Angry_Wizards
{
    class SelectLevel : Screen
    {
        /// <summary>
        /// selectedI is the cursor column, 0 to 5, and selectedJ the row, 0 to 4; both wrap at each
        /// end.
        /// </summary>
        int selectedI;
        int selectedJ;
        /// <summary>
        /// Indexed [column, row], so selectedLevel[selectedI, selectedJ] is the cursor tile.
        /// </summary>
        InteractivePicture[,] selectedLevel;
        int iterations;

        public SelectLevel(Texture2D background, Viewport viewport, Texture2D black, SpriteFont font)
            :base(Transition.SlideComponents, 100, new Picture(background, Vector2.Zero, 0.1f, 255), viewport, black)
        {
            selectedLevel = new InteractivePicture[6,5];
            selectedI = 0;
            selectedJ = 0;

            // Each cell is one sixth of the safe-area width and one fifth of its height, and the
            // tile sits at the cell centre; Rectangle sizes are ints, so the divisions truncate.
            // With a 1200-wide area, column 2 is 1200 / 6 × 2 + 1200 / 12 = 500 from the left
            // edge.
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    // The origin is the texture centre, so Position is the tile's centre and
                    // scaling from the ChangeScale effect happens about that point.
                    selectedLevel[i, j] = new InteractivePicture(Game1.levelSelect,
                        new Vector2((viewport.TitleSafeArea.Right - viewport.TitleSafeArea.Left) / 6 * i + (viewport.TitleSafeArea.Right - viewport.TitleSafeArea.Left) / 12,
                            (viewport.TitleSafeArea.Bottom - viewport.TitleSafeArea.Top) / 5 * j +(viewport.TitleSafeArea.Bottom - viewport.TitleSafeArea.Top) / 10)+ new Vector2(viewport.TitleSafeArea.Left, viewport.TitleSafeArea.Top),
                        null, null, new Vector2(Game1.levelSelect.Width / 2, Game1.levelSelect.Height / 2), SelectionType.ChangeScale, 0.15f, -1, Color.White, Color.White);
                    // Levels are numbered across rows as 6 × j + i + 1, so column 2 of row 1 is
                    // level 9, and each number is centred by subtracting half its measured size ×
                    // 0.8 on both axes. Texts are added column by column, so a text's list index
                    // is i × 5 + j, not its level number minus one.
                    this.interactiveTexts.Add(new InteractiveText((6 * j + i + 1).ToString(),
                        new Vector2((viewport.TitleSafeArea.Right - viewport.TitleSafeArea.Left) / 6 * i + (viewport.TitleSafeArea.Right - viewport.TitleSafeArea.Left) / 12,
                            (viewport.TitleSafeArea.Bottom - viewport.TitleSafeArea.Top) / 5 * j + (viewport.TitleSafeArea.Bottom - viewport.TitleSafeArea.Top) / 10) + new Vector2(viewport.TitleSafeArea.Left, viewport.TitleSafeArea.Top) - font.MeasureString((6 * j + i + 1).ToString()) * 0.8f / 2,
                        Color.Black, Color.Black, 0.2f, SelectionType.None, -1, font, 1f, false));

                }
            }
        }
        public override void Update(GamePadState gamePadState, GamePadState previousGamePadState)
        {
            if (this.screenState == ScreenState.Active)//While the screen is active
            {
                // A fresh B or Back press goes back to the main menu; it is checked before A.
                if ((gamePadState.Buttons.B == ButtonState.Pressed && previousGamePadState.Buttons.B == ButtonState.Released) ||
                    (gamePadState.Buttons.Back == ButtonState.Pressed && previousGamePadState.Buttons.Back == ButtonState.Released))
                {
                    Game1.screenManager.ChangeScreen(this, Game1.screenManager.screens[(int)Screens.MainMenu]);
                }
                //If A button is pressed
                if (gamePadState.Buttons.A == ButtonState.Pressed && previousGamePadState.Buttons.A == ButtonState.Released)
                {
                    //Get level
                    Game1.levelSelected = 6 * selectedJ + selectedI + 1;
                    // The level number above uses the same formula as the labels, so it matches
                    // the tile's text; then the new-game screen and state are set.
                    Game1.screenManager.ChangeScreen(this, Game1.screenManager.screens[(int)Screens.NewGame]);
                    Game1.gameState = GameState.NewGame;

                    // Resets all four join slots of the new-game screen to not joined, showing
                    // Press Start.
                    for (int i = 0; i < 4; i++)
                    {
                        Game1.screenManager.pressStart[i] = false;
                        Game1.screenManager.wizard[i] = false;
                        Game1.screenManager.screens[(int)Screens.NewGame].InteractiveTexts[i].Text = "Press Start";
                        Game1.screenManager.screens[(int)Screens.NewGame].InteractiveTexts[i].Active = true;
                    }

                    // The controller stored in screenManager.playerIndex is treated as already
                    // joined: its slot is flagged and its prompt cleared and deactivated.
                    Game1.screenManager.pressStart[Game1.screenManager.playerIndex] = true;
                    Game1.screenManager.screens[(int)Screens.NewGame].InteractiveTexts[Game1.screenManager.playerIndex].Text = "";
                    Game1.screenManager.screens[(int)Screens.NewGame].InteractiveTexts[Game1.screenManager.playerIndex].Active = false;
                    
                    Game1.soundBank.PlayCue("MenuSelectSound");
                }

                //Select next button
                SelectButton(gamePadState, previousGamePadState);

                // All tiles are cleared and only the cursor tile set active, then all thirty are
                // updated, selected or not.
                for (int i = 0; i < 6; i++)
                {
                    for (int j = 0; j < 5; j++)
                    {
                        selectedLevel[i, j].Active = false;
                    }
                }
                selectedLevel[selectedI, selectedJ].Active = true;
                for (int i = 0; i < 6; i++)
                {
                    for (int j = 0; j < 5; j++)
                    {
                        selectedLevel[i, j].Update();
                    }
                }
            }
            else if (this.screenState == ScreenState.TransitionOut)
            {
                // Near the end of the outgoing transition, every tile is put back at its
                // OriginalPosition.
                if (transitionTimeLeft <= 1)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        for (int j = 0; j < 5; j++)
                        {
                            selectedLevel[i, j].Position = selectedLevel[i, j].OriginalPosition;
                        }
                    }
                }
            }
            base.Update(gamePadState, previousGamePadState);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    // The transition Offset is added only for drawing and removed straight after,
                    // so stored positions never keep it.
                    selectedLevel[i, j].Position +=  new Vector2(this.Offset, 0);
                    selectedLevel[i, j].Draw(spriteBatch);
                    selectedLevel[i, j].Position -= new Vector2(this.Offset, 0);
                }
            }
            // The level numbers are drawn by the base class from interactiveTexts.
            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Stick moves wait CHANGE_SELECTION_TIME divided by how far the stick is pushed, ignoring
        /// 0.1 either side of centre, so at X = 0.5 a move comes after twice CHANGE_SELECTION_TIME
        /// frames; the D-pad waits the plain delay. Each move resets iterations to 0, so a later
        /// check in the same frame passes only if its threshold is zero or below.
        /// </summary>
        private void SelectButton(GamePadState gamePadState, GamePadState previousGamePadState)
        {
            iterations++;
            //Move right
            if ((iterations >= CHANGE_SELECTION_TIME * (1 / gamePadState.ThumbSticks.Left.X)
                && gamePadState.ThumbSticks.Left.X > 0.1)
                || iterations >= CHANGE_SELECTION_TIME && (gamePadState.DPad.Right == ButtonState.Pressed))
            {
                iterations = 0;
                // The column wraps from 5 to 0 and the row from 4 to 0, and the reverse on the way
                // back.
                if (selectedI < 5)
                    selectedI++;
                else
                    selectedI = 0;
                Game1.soundBank.PlayCue("MenuSelectSound");
            }
            //Move left
            if ((iterations >= CHANGE_SELECTION_TIME * (1 / (-gamePadState.ThumbSticks.Left.X))
                && gamePadState.ThumbSticks.Left.X < -0.1)
                || iterations >= CHANGE_SELECTION_TIME && (gamePadState.DPad.Left == ButtonState.Pressed))
            {
                iterations = 0;
                if (selectedI > 0)
                    selectedI--;
                else
                    selectedI = 5;
                Game1.soundBank.PlayCue("MenuSelectSound");
            }
            //Move down
            if ((iterations >= CHANGE_SELECTION_TIME * (1 / (-gamePadState.ThumbSticks.Left.Y))
                && gamePadState.ThumbSticks.Left.Y < -0.1)
                || iterations >= CHANGE_SELECTION_TIME && (gamePadState.DPad.Down == ButtonState.Pressed))
            {
                iterations = 0;
                if (selectedJ < 4)
                    selectedJ++;
                else
                    selectedJ = 0;
                Game1.soundBank.PlayCue("MenuSelectSound");
            }
            //Move up
            if ((iterations >= CHANGE_SELECTION_TIME * (1 / gamePadState.ThumbSticks.Left.Y)
                && gamePadState.ThumbSticks.Left.Y > 0.1)
                || iterations >= CHANGE_SELECTION_TIME && (gamePadState.DPad.Up == ButtonState.Pressed))
            {
                iterations = 0;
                if (selectedJ > 0)
                    selectedJ--;
                else
                    selectedJ = 4;
                Game1.soundBank.PlayCue("MenuSelectSound");
            }
        }
    }
}
