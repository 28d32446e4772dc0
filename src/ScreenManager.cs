/*
 * Runs the game's menu and overlay screens each frame. It reads four gamepads, treats a button as
 * pressed only on the frame it goes down, and uses those presses to move between the splash,
 * character select, pause, level end, per-player shops, game end and main menu. It then updates
 * and draws every active screen. Screens live in one array indexed by the Screens enum, so the
 * array's order must match that enum. A screen change takes two steps: ChangeScreen starts the old
 * screen's fade-out and records the target, and Update shows that target once the old screen is no
 * longer active. playerIndex is shared state that decides which pad drives the screens.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Angry_Wizards
{
    /// <summary>
    /// Makes, updates and draws the menu screens over play, and hands on between them and the game.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        /// <summary>
        /// LoadContent and LoadScreen load through this, and the constructor does not set it, so it
        /// must be assigned before LoadContent runs.
        /// </summary>
        public ContentManager content;
        /// <summary>
        /// Indexed by casting a Screens value to int. The four shops sit at Upgrades1 through
        /// Upgrades1 + 3, and shop i belongs to Game1.players[i].
        /// </summary>
        internal Screen[] screens;
        /// <summary>
        /// The pad whose state every active screen receives and whose A, B and Back presses drive
        /// pause, level end and the shops. It switches to whoever paused, or to the owner of the
        /// current shop.
        /// </summary>
        public int playerIndex;
        /// <summary>
        /// Set together with playerIndex to the pad that pressed Start on the splash screen.
        /// </summary>
        public int controllingPlayer;
        /// <summary>
        /// Set for a pad once it has pressed Start on character select; only after that does its
        /// stick or D-pad choose a wizard.
        /// </summary>
        public bool[] pressStart;
        /// <summary>
        /// Wizard choice per pad: false after a left input, true after a right input, and false
        /// until one is made.
        /// </summary>
        public bool[] wizard;

        SpriteBatch spriteBatch;
        GamePadState[] gamePadState;
        /// <summary>
        /// Pressed compares this frame's state against these, so a held button counts only once.
        /// </summary>
        GamePadState[] previousGamePadState;
        /// <summary>
        /// Pending changes, keyed by the screen that is fading out. A second ChangeScreen from the
        /// same screen replaces its target.
        /// </summary>
        Dictionary<Screen, Screen> screenChanges;

        // A shop's pictures of the fire wizard and, beside each, the ice wizard's
        static readonly int[] firePictures = { 0, 3, 6, 10, 12, 14, 16, 19 };
        /// <summary>
        /// Each position i of the two arrays names a pair of Pictures that UpdateShop shows or
        /// hides together. The loop runs over firePictures.Length, so both arrays must keep the
        /// same length.
        /// </summary>
        static readonly int[] icePictures = { 1, 4, 7, 11, 13, 15, 17, 20 };

        public ScreenManager(Game game)
            : base(game)
        {
            // All four arrays are sized for the four pads that Update polls.
            pressStart = new bool[4];
            wizard = new bool[4];
            gamePadState = new GamePadState[4];
            previousGamePadState = new GamePadState[4];
            screenChanges = new Dictionary<Screen, Screen>();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            Viewport viewport = GraphicsDevice.Viewport;
            SpriteFont font = content.Load<SpriteFont>(@"Fonts/Kirsty");
            // Handed to every screen built below.
            Texture2D black = LoadScreen("Black");

            // Fills Game1's static textures before the screens are built.
            Game1.fireWizard = LoadScreen("Upgrades/FireWizard");
            Game1.iceWizard = LoadScreen("Upgrades/IceWizard");
            Game1.goldCoin_Big = LoadScreen("Upgrades/GoldCoin_Big");
            Game1.fireGem_Big = LoadScreen("Upgrades/FireGem_Big");
            Game1.iceGem_Big = LoadScreen("Upgrades/IceGem_Big");
            Game1.column = LoadScreen("Upgrades/Column");
            Game1.impFire = LoadScreen("Upgrades/ImpFire");
            Game1.impIce = LoadScreen("Upgrades/ImpIce");
            Game1.buy = LoadScreen("Upgrades/Buy");
            Game1.interactiveBar = LoadScreen("Upgrades/InteractiveBar");
            Game1.interactiveBarFrame = LoadScreen("Upgrades/InteractiveBar_Frame");
            Game1.interactiveBarBar = LoadScreen("Upgrades/InteractiveBar_Bar");
            Game1.impsLevel = LoadScreen("Upgrades/ImpsLevel");
            Game1.HP = LoadScreen("Upgrades/HP");
            Game1.fireballIcon = LoadScreen("Upgrades/FireballIcon");
            Game1.iceBoltIcon = LoadScreen("Upgrades/IceBoltIcon");
            Game1.flameExplosionIcon = LoadScreen("Upgrades/FlameExplosionIcon");
            Game1.iceShieldIcon = LoadScreen("Upgrades/IceShieldIcon");
            Game1.blastWaveIcon = LoadScreen("Upgrades/BlastWaveIcon");
            Game1.frostBlastIcon = LoadScreen("Upgrades/FrostBlastIcon");
            Game1.fireBlastIcon = LoadScreen("Upgrades/FireBlastIcon");
            Game1.iceStormIcon = LoadScreen("Upgrades/IceStormIcon");
            Game1.buyContinue = LoadScreen("Upgrades/BuyContinue");
            Game1.fireWizard_NG = LoadScreen("NewGame/FireWizard_NG");
            Game1.iceWizard_NG = LoadScreen("NewGame/IceWizard_NG");
            Game1.AContinue = LoadScreen("NewGame/AContinue");
            Game1.AContinueWhite = LoadScreen("Instructions/AContinueWhite");
            Game1.leftStick = LoadScreen("Instructions/LeftStick");
            Game1.rightStick = LoadScreen("Instructions/RightStick");
            Game1.leftTrigger = LoadScreen("Instructions/LeftTrigger");
            Game1.rightTrigger = LoadScreen("Instructions/RightTrigger");
            Game1.keyInstructions = LoadScreen("Instructions/KeyInstructions");
            Game1.exit = LoadScreen("Instructions/Exit");
            Game1.levelSelect = LoadScreen("SelectLevel/LevelSelect");

            // In the order of Screens
            screens = new Screen[]
            {
                new GamePause(LoadScreen("Backgrounds/GamePause"), viewport.TitleSafeArea, font, viewport, black),
                new LevelEnd(LoadScreen("Backgrounds/LevelEnd"), viewport.TitleSafeArea, font, viewport, black),
                new Upgrades(LoadScreen("Backgrounds/Upgrades"), viewport, black, font, Transition.SlideComponents, 100),
                new Upgrades(LoadScreen("Backgrounds/Upgrades"), viewport, black, font, Transition.SlideComponents, 100),
                new Upgrades(LoadScreen("Backgrounds/Upgrades"), viewport, black, font, Transition.SlideComponents, 100),
                new Upgrades(LoadScreen("Backgrounds/Upgrades"), viewport, black, font, Transition.SlideComponents, 100),
                new MainMenu(LoadScreen("Backgrounds/MainMenu"), viewport, black, font),
                new Logo(LoadScreen("Backgrounds/Logo"), viewport, black),
                new Splash(LoadScreen("Backgrounds/Splash"), viewport, black, font),
                new NewGame(LoadScreen("Backgrounds/NewGame"), viewport, black, font),
                new Screen(Transition.FadeToBlack, 100, new Picture(LoadScreen("Backgrounds/Empty"), Vector2.Zero, 0f, 255), viewport, black),
                new GameOver(LoadScreen("Backgrounds/GameOver"), viewport, black, font),
                new Instructions(LoadScreen("Backgrounds/Instructions"), viewport, black, font),
                new GameEnd(LoadScreen("Backgrounds/GameEnd"), viewport, black, font),
                new SelectLevel(LoadScreen("Backgrounds/SelectLevel"), viewport, black, font),
                new Credits(LoadScreen("Backgrounds/Credits"), viewport, black, font)
            };

            // Only the logo starts shown; every other screen stays inactive until Show or a
            // pending change makes it visible.
            screens[(int)Screens.Logo].Show();
        }

        Texture2D LoadScreen(string name)
        {
            return content.Load<Texture2D>(@"Sprites/Screens/" + name);
        }

        public override void Update(GameTime gameTime)
        {
            // All four pads are read every frame, whether or not a player uses them.
            for (int i = 0; i < 4; i++)
                gamePadState[i] = GamePad.GetState((PlayerIndex)i);

            // IsActive needs both the Active flag and ScreenState.Active, so a Start press while
            // the splash is in another state is ignored.
            if (IsActive(Screens.Splash))
            {
                for (int i = 0; i < 4; i++)
                {
                    // The first pad in index order wins; the break keeps a second pad pressing in
                    // the same frame from repeating the change and restarting the music.
                    if (Pressed(i, Buttons.Start))
                    {
                        playerIndex = i;
                        controllingPlayer = i;
                        ChangeScreen(screens[(int)Screens.Splash], screens[(int)Screens.MainMenu]);
                        Game1.gameState = GameState.Menu;
                        Game1.menuMusicCue = Game1.soundBank.GetCue("MenuMusic");
                        Game1.menuMusicCue.Play();
                        Game1.LoadData();
                        break;
                    }
                }
            }

            if (IsActive(Screens.NewGame))
                UpdateCharacterSelect();

            // Skipped while paused, so Start does not pause again while the pause screen is up.
            if (Game1.gameState == GameState.PlayGame && !Game1.paused)
                UpdatePlay();

            // These checks run before the screens update this frame, so SelectedIndex still holds
            // the choice made on earlier frames.
            if (Pressed(playerIndex, Buttons.A))
            {
                if (IsActive(Screens.GamePause) && screens[(int)Screens.GamePause].SelectedIndex == 1)
                    DropOut(screens[(int)Screens.GamePause]);
                else if (IsActive(Screens.LevelEnd) && screens[(int)Screens.LevelEnd].SelectedIndex == 2)
                    DropOut(screens[(int)Screens.LevelEnd]);
                else if (IsActive(Screens.LevelEnd) && screens[(int)Screens.LevelEnd].SelectedIndex == 1)
                {
                    Game1.upgradesMusicCue = Game1.soundBank.GetCue("UpgradesMusic");
                    Game1.upgradesMusicCue.Play();
                }
            }

            // Each active shop is handed the slot number that picks both its screen and its
            // player.
            for (int i = 0; i < 4; i++)
            {
                if (screens[(int)Screens.Upgrades1 + i].Active)
                    UpdateShop(i);
            }

            // Only the controlling pad's state reaches the screens, so other pads cannot navigate
            // menus.
            foreach (Screen screen in screens)
            {
                if (screen.Active)
                    screen.Update(gamePadState[playerIndex], previousGamePadState[playerIndex]);
            }

            // A game that starts at level 1 waits under the instructions
            if (Game1.startPlz && Game1.levelSelected <= 1)
            {
                Game1.paused = true;
                screens[(int)Screens.Instructions].Show();
            }

            // The keys are copied first because entries are removed inside the loop. For example,
            // after Splash's fade ends and its Active turns false, MainMenu is shown and the entry
            // is dropped.
            foreach (Screen from in new List<Screen>(screenChanges.Keys))
            {
                if (!from.Active)
                {
                    screenChanges[from].Show();
                    screenChanges.Remove(from);
                }
            }

            // Saved last, after every check, so that next frame's Pressed sees this frame as the
            // previous state.
            for (int i = 0; i < 4; i++)
                previousGamePadState[i] = gamePadState[i];

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // One batch with FrontToBack sorting lets layer depth, not array order, decide overlap
            // across all active screens.
            spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend);
            foreach (Screen screen in screens)
            {
                if (screen.Active)
                    screen.Draw(spriteBatch);
            }
            spriteBatch.End();

            base.Draw(gameTime);
        }

        internal void ChangeScreen(Screen from, Screen to)
        {
            // The outgoing screen fades with its own transition and timing; the target appears
            // only when Update sees this screen inactive.
            from.FadeOut(from.Transition, from.TimePerTransition);
            screenChanges[from] = to;
        }

        bool IsActive(Screens screen)
        {
            return screens[(int)screen].Active && screens[(int)screen].ScreenState == ScreenState.Active;
        }

        bool Pressed(int pad, Buttons button)
        {
            // True only on the frame the button goes from up to down.
            return gamePadState[pad].IsButtonDown(button) && previousGamePadState[pad].IsButtonUp(button);
        }

        void UpdateCharacterSelect()
        {
            for (int i = 0; i < 4; i++)
            {
                // The !pressStart[i] check makes pad i's prompt text clear and deactivate only
                // once; NewGame's InteractiveTexts are indexed by pad.
                if (Pressed(i, Buttons.Start) && !pressStart[i])
                {
                    pressStart[i] = true;
                    screens[(int)Screens.NewGame].InteractiveTexts[i].Text = "";
                    screens[(int)Screens.NewGame].InteractiveTexts[i].Active = false;
                }
                // Past half tilt counts as a direction. If left and right both appear in one
                // frame, right wins because it is checked last.
                if (pressStart[i] && (gamePadState[i].IsButtonDown(Buttons.DPadLeft) || gamePadState[i].ThumbSticks.Left.X < -0.5f))
                    wizard[i] = false;
                if (pressStart[i] && (gamePadState[i].IsButtonDown(Buttons.DPadRight) || gamePadState[i].ThumbSticks.Left.X > 0.5f))
                    wizard[i] = true;
            }
        }

        void UpdatePlay()
        {
            // Any player can pause. The first in list order with a Start press becomes
            // playerIndex, and the return skips the exit check this frame.
            foreach (Player player in Game1.players)
            {
                if (Pressed(player.PlayerIndex, Buttons.Start))
                {
                    Game1.Pause();
                    Game1.gameMusicCue.Pause();
                    screens[(int)Screens.GamePause].Show();
                    playerIndex = player.PlayerIndex;
                    return;
                }
            }

            foreach (Player player in Game1.players)
            {
                // The first living player standing inside the exit bounds of an open level ends
                // the level for everyone.
                if (player.Level.Open && player.Hitpoints > 0 && player.Level.ExitBounds.Contains(player.Position))
                {
                    Game1.Pause();
                    Game1.gameMusicCue.Pause();
                    // Level 29 leads to the game-end screen instead of level end.
                    if (Game1.currentLevel == 29)
                        screens[(int)Screens.GameEnd].Show();
                    else
                        screens[(int)Screens.LevelEnd].Show();
                    return;
                }
            }
        }

        /// <summary>
        /// The player of the pad in control leaves the game; the last one to leave returns to the main menu.
        /// </summary>
        void DropOut(Screen from)
        {
            // Looks the player up by pad number, not by list position.
            Player player = Game1.players.Find(p => p.PlayerIndex == playerIndex);

            // When the last player leaves, the overlay is hidden, the state goes back to Menu, and
            // the main menu and its music start.
            if (Game1.players.Count == 1)
            {
                from.Hide();
                Game1.gameState = GameState.Menu;
                screens[(int)Screens.MainMenu].Show();
                Game1.menuMusicCue = Game1.soundBank.GetCue("MenuMusic");
                Game1.menuMusicCue.Play();
            }
            else
            {
                // Hides every HUD element tied to this pad by setting its opacity to 0 before the
                // player is removed.
                for (int j = 0; j < Game1.wizardIcons.Count; j++)
                {
                    if (Game1.interfaceGamePadIndex[j] == player.PlayerIndex)
                    {
                        foreach (ScreenComponent component in new ScreenComponent[] { Game1.wizardIcons[j], Game1.wizardHP[j], Game1.wizardPlayerName[j], Game1.wizardGoldCoins[j], Game1.wizardGoldCoinsText[j], Game1.wizardDiamonds[j], Game1.wizardDiamondsText[j] })
                            component.Opacity = 0;
                    }
                }
                Game1.RemovePlayer(player);

                // Only a drop-out from the pause screen hides that screen, calls Game1.Pause again
                // and resumes the game music. A drop-out from level end leaves that screen up for
                // the rest.
                if (from == screens[(int)Screens.GamePause])
                {
                    from.Hide();
                    Game1.Pause();
                    Game1.gameMusicCue.Resume();
                }
            }
        }

        /// <summary>
        /// The shop of players[shop]: shows the player, buys the selected item with A, moves on with B or Back.
        /// </summary>
        void UpdateShop(int shop)
        {
            Screen screen = screens[(int)Screens.Upgrades1 + shop];
            // The shop number is also the position in Game1.players.
            Player player = Game1.players[shop];
            bool ice = player.Name == "IceWizard";

            for (int i = 0; i < firePictures.Length; i++)
            {
                // Shows one picture of each pair, chosen by whether the player's name is
                // IceWizard.
                screen.Pictures[firePictures[i]].Opacity = ice ? 0 : 255;
                screen.Pictures[icePictures[i]].Opacity = ice ? 255 : 0;
            }

            // Bars 0 to 5 hold the imps level, hitpoints level and four spell levels. Menu item n
            // for n of 1 to 6 therefore reads bar n - 1, and item 0 buys an imp.
            screen.InteractiveBars[0].Value = player.ImpsLevel;
            screen.InteractiveBars[1].Value = player.HitpointsLevel;
            for (int i = 0; i < 4; i++)
                screen.InteractiveBars[2 + i].Value = player.Spells[i].CurrentLevel;

            // Prices rise with the level of the selected item; buying an imp costs three times a level
            int selected = screen.SelectedIndex;
            // Item 0 prices by the current imp count. With 2 imps: gold 30 * 3 = 90, diamonds 2 /
            // 3 = 0. For item 3 at level 4: gold 10 * 5 = 50, diamonds 4 / 3 = 1.
            int level = selected == 0 ? player.Imps.Count : screen.InteractiveBars[selected - 1].Value;
            int goldCost = (selected == 0 ? 30 : 10) * (level + 1);
            int diamondsCost = level / 3;
            // Item 0 has no maximum, so buying imps is never marked full.
            bool full = selected > 0 && level >= screen.InteractiveBars[selected - 1].MaxValue;

            // A purchase needs the shop fully active, an A press from the controlling pad, room on
            // the bar, and enough gold and diamonds. Otherwise nothing changes and no sound plays.
            if (screen.ScreenState == ScreenState.Active && Pressed(playerIndex, Buttons.A) && !full && player.Gold >= goldCost && player.Diamonds >= diamondsCost)
            {
                player.Gold -= goldCost;
                player.Diamonds -= diamondsCost;
                switch (selected)
                {
                    case 0:
                        player.SpawnImp(player.ImpsLevel);
                        break;
                    case 1:
                        player.ImpsLevel++;
                        break;
                    case 2:
                        player.HitpointsLevel++;
                        break;
                    default:
                        // Items 3 to 6 map to spells 0 to 3.
                        player.Spells[selected - 3].CurrentLevel++;
                        break;
                }
                Game1.soundBank.PlayCue("MenuSelectSound");
            }

            // The bars were filled before any purchase, and the prices use the level from before
            // it. After a purchase, bars and prices show the old values until the next frame.
            screen.InteractiveTexts[0].Text = "Player " + (player.PlayerIndex + 1);
            screen.InteractiveTexts[1].Text = "Hitpoints: " + player.MaxHitpoints;
            screen.InteractiveTexts[2].Text = player.Gold.ToString();
            screen.InteractiveTexts[3].Text = player.Diamonds.ToString();
            screen.InteractiveTexts[4].Text = "Imps: " + player.Imps.Count;
            screen.InteractiveTexts[6].Text = full ? "-" : goldCost.ToString();
            screen.InteractiveTexts[7].Text = full ? "-" : diamondsCost.ToString();

            // Leaving a shop hands over to the next player's shop; after the last shop, it returns
            // to level end.
            if (screen.ScreenState == ScreenState.Active && (Pressed(playerIndex, Buttons.B) || Pressed(playerIndex, Buttons.Back)))
            {
                if (shop + 1 < Game1.players.Count)
                {
                    ChangeScreen(screen, screens[(int)Screens.Upgrades1 + shop + 1]);
                    // playerIndex switches at once, while the old shop is still fading, so the
                    // next shop answers to its own player's pad.
                    playerIndex = Game1.players[shop + 1].PlayerIndex;
                }
                else
                {
                    ChangeScreen(screen, screens[(int)Screens.LevelEnd]);
                    playerIndex = Game1.players[0].PlayerIndex;
                    // Stopped immediately, since the upgrades music only belongs to the shops.
                    Game1.upgradesMusicCue.Stop(AudioStopOptions.Immediate);
                }
                Game1.soundBank.PlayCue("MenuSelectSound");
            }
        }
    }
}
