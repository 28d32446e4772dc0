/*
 * The game's central class. It sets up graphics, loads every texture, font and audio cue into
 * public static fields that other classes read, and runs the per-frame loop. Update reads four
 * gamepads and, in the PlayGame state, moves the camera, advances the current level unless paused,
 * refreshes the HUD and handles single-player respawn. It then starts a new game if one was
 * requested, stores this frame's pad states as the previous ones, and advances the save and load
 * state machines by one step each. Draw renders the level, the pooled effects, an off-screen
 * direction arrow, the HUD, enemy health bars and life hearts. Static members such as levels,
 * players, currentLevel, offset, PlayEffect, ChangeLevel and RemovePlayer are shared with the rest
 * of the game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;

namespace Angry_Wizards
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        // General
        GraphicsDeviceManager graphics;
        /// <summary>
        /// Created in LoadContent and used for a single Begin/End pair in each Draw call.
        /// </summary>
        SpriteBatch spriteBatch;
        /// <summary>
        /// One shared Random instance, so all callers draw from the same sequence instead of
        /// reseeding.
        /// </summary>
        public static Random random = new Random();
        /// <summary>
        /// Index into levels, not a level number; -1 means no level is loaded yet. StartNewGame
        /// sets it to the requested level minus 2, and ChangeLevel then adds 1, so level 1 ends up
        /// at index 0.
        /// </summary>
        public static int currentLevel = -1;
        /// <summary>
        /// Counted down by one on each Update frame while a lone player is dead but still has
        /// lives; when it reaches 0 the player is restored at the level start point.
        /// </summary>
        public static int respawnTimeLeft = 200;
        /// <summary>
        /// -1 means no level was chosen, so a start request begins at level 1; any other value is a
        /// 1-based level number, used once by Update and then set back to -1.
        /// </summary>
        public static int levelSelected = -1;

        // Effect
        static List<Effect> fireEffect;
        /// <summary>
        /// Round-robin cursor into fireEffect: PlayEffect uses the effect at this index and then
        /// advances it, wrapping to 0 at the pool size. Each of the other next* fields works the
        /// same way for its own pool.
        /// </summary>
        static int nextFire;
        static List<Effect> iceEffect;
        static int nextIce;
        static List<Effect> explosionEffect;
        static int nextExplosion;
        static List<Effect> deathEffect;
        static int nextDeath;
        static List<Effect> greenEffect;
        static int nextGreen;

        // Pause
        public static bool paused;

        // Control
        GamePadState[] gamePadState;
        /// <summary>
        /// Holds the pad states from the end of the previous Update, so level code can compare them
        /// with the current states to detect presses and releases.
        /// </summary>
        GamePadState[] previousGamePadState;

        // Game State
        internal static GameState gameState;

        // Screen manager
        public static ScreenManager screenManager;

        // Game services
        GamerServicesComponent gamerServicesComponent;

        // Viewport
        public static Vector2 offset;

        // Level list
        static List<Level> levels;
        /// <summary>
        /// The players still in the game; RemovePlayer takes a player out of both this list and the
        /// current level's own list.
        /// </summary>
        internal static List<Player> players;

        // Arrow
        static bool showArrow;

        // Game interface
        internal static List<Picture> wizardIcons;
        /// <summary>
        /// The HUD lists are parallel: entry i in each belongs to the player whose pad index is
        /// stored in interfaceGamePadIndex[i]. StartNewGame fills all of them in the same order as
        /// players.
        /// </summary>
        internal static List<InteractiveProgressBar> wizardHP;
        internal static List<InteractiveText> wizardPlayerName;
        internal static List<Picture> wizardGoldCoins;
        internal static List<InteractiveText> wizardGoldCoinsText;
        internal static List<Picture> wizardDiamonds;
        internal static List<InteractiveText> wizardDiamondsText;
        static SpriteFont font;
        /// <summary>
        /// Its text is rewritten on every PlayGame frame by UpdateGameInterface from currentLevel.
        /// </summary>
        internal static InteractiveText levelText;
        /// <summary>
        /// A single bar reused for every CPU and the boss: Draw moves it and sets its value before
        /// each draw call.
        /// </summary>
        static InteractiveProgressBar CPUHitpoints;

        // Quit
        public static bool quitPlz;
        /// <summary>
        /// Set from outside this class to ask for a new game; Update then calls StartNewGame, which
        /// clears the flag again so the game is not restarted on the next frame.
        /// </summary>
        public static bool startPlz;

        // Title safe area
        static Rectangle titleSafeArea;

        // Sounds
        AudioEngine audioEngine;
        WaveBank waveBank;
        /// <summary>
        /// Public so other classes can play cues by name through it.
        /// </summary>
        public static SoundBank soundBank;
        /// <summary>
        /// These cues are fetched once in LoadContent. Because an XACT cue plays only once, Update
        /// fetches a new GameMusic cue before playing it again.
        /// </summary>
        public static Cue upgradesMusicCue;
        public static Cue menuMusicCue;
        public static Cue gameMusicCue;

        // Controller index array
        public static int[] interfaceGamePadIndex;

        // Level assets
        public static Texture2D goblinsTile, snakesTile, evilTile;
        public static Texture2D goblinsWall_01, goblinsWall_02, snakesWall_01, snakesWall_02, evilWall_01, evilWall_02;
        public static Texture2D trapDoor_closed, trapDoor_open;

        //Characters
        public static Texture2D fireWizard_Idle_Left, fireWizard_Idle_Right, fireWizard_Shoot_Left, fireWizard_Shoot_Right, fireWizard_Walk_Left, fireWizard_Walk_Right;
        public static Texture2D iceWizard_Idle_Left, iceWizard_Idle_Right, iceWizard_Shoot_Left, iceWizard_Shoot_Right, iceWizard_Walk_Left, iceWizard_Walk_Right;
        public static Texture2D goblin_Idle_Left, goblin_Idle_Right, goblin_Attack_Left, goblin_Attack_Right, goblin_Walk_Left, goblin_Walk_Right;
        public static Texture2D orc_Idle_Left, orc_Idle_Right, orc_Attack_Left, orc_Attack_Right, orc_Walk_Left, orc_Walk_Right;
        public static Texture2D snake_Idle_Left, snake_Idle_Right, snake_Attack_Left, snake_Attack_Right, snake_Walk_Left, snake_Walk_Right;
        public static Texture2D pacMonster_Idle_Left, pacMonster_Idle_Right, pacMonster_Attack_Left, pacMonster_Attack_Right, pacMonster_Walk_Left, pacMonster_Walk_Right;
        public static Texture2D evilImp_Idle_Left, evilImp_Idle_Right, evilImp_Attack_Left, evilImp_Attack_Right, evilImp_Walk_Left, evilImp_Walk_Right;
        public static Texture2D evilWizard_Idle_Left, evilWizard_Idle_Right, evilWizard_Attack_Left, evilWizard_Attack_Right, evilWizard_Walk_Left, evilWizard_Walk_Right;
        public static Texture2D fireImp_Idle_Left, fireImp_Idle_Right, fireImp_Attack_Left, fireImp_Attack_Right, fireImp_Walk_Left, fireImp_Walk_Right;
        public static Texture2D iceImp_Idle_Left, iceImp_Idle_Right, iceImp_Attack_Left, iceImp_Attack_Right, iceImp_Walk_Left, iceImp_Walk_Right;
        
        // Effect assets
        public static Texture2D fireball, fireball_small, fireBlast, iceBolt, iceBolt_small, frostBlast, greenBall, greenBlast, fireball_imp, iceball_imp;
        public static Texture2D iceShield;
        public static Texture2D fire, ice, flameExplosion, death, green, shadow;
        public static Texture2D hitpointsBar, hitpoints;
        public static Texture2D arrow;
        public static Texture2D playerGlowBlue, playerGlowRed, playerGlowGreen, playerGlowPurple;

        // Token assets
        public static Texture2D key, goldCoin, fireGem, iceGem,fireWizard, iceWizard, goldCoin_Big, fireGem_Big, iceGem_Big;
        public static Texture2D column, impFire, impIce;

        // Interface assets
        public static Texture2D buy, interactiveBar, interactiveBarFrame, interactiveBarBar, impsLevel, HP, fireballIcon, iceBoltIcon, flameExplosionIcon, iceShieldIcon, blastWaveIcon, frostBlastIcon, fireBlastIcon, iceStormIcon, buyContinue;
        public static Texture2D fireWizard_Icon, iceWizard_Icon, wizardHitpoints, wizardHitpointsFrame, wizardHitpointsBar, heart, fireWizard_NG, iceWizard_NG;
        public static Texture2D AContinue, leftTrigger, exit, keyInstructions, leftStick, rightStick, rightTrigger, AContinueWhite, levelSelect;
        /// <summary>
        /// Name of the single save file inside the storage container; Save, Load and DeleteExisting
        /// all use it.
        /// </summary>
        string filename = "savegame.sav";
        StreamWriter streamWriter;
        StreamReader streamReader;
        /// <summary>
        /// Static so that the static LoadData and SaveData can queue a request. UpdateLoading and
        /// UpdateSaving then carry the work out across frames.
        /// </summary>
        private static LoadingState loadingState = LoadingState.NotLoading;
        private static SavingState savingState = SavingState.NotSaving;
        StorageDevice storageDevice;
        /// <summary>
        /// Shared by both the save and load state machines. SaveData and LoadData each start their
        /// machine only when the other one is idle, so the two never hold a pending operation here
        /// at the same time.
        /// </summary>
        IAsyncResult asyncResult;
        StorageContainer storageContainer;
        /// <summary>
        /// Steps of the load sequence. UpdateLoading moves through them in order, at most one step
        /// per frame, and returns to NotLoading when finished or on any exception.
        /// </summary>
        enum LoadingState
        {
            NotLoading,
            ReadyToSelectStorageDevice,
            SelectingStorageDevice,
            ReadyToOpenStorageContainer,
            OpeningStorageContainer,
            ReadyToLoad
        }
        /// <summary>
        /// Same steps as LoadingState, used by UpdateSaving, ending in ReadyToSave instead of
        /// ReadyToLoad.
        /// </summary>
        enum SavingState
        {
            NotSaving,
            ReadyToSelectStorageDevice,
            SelectingStorageDevice,
            ReadyToOpenStorageContainer,
            OpeningStorageContainer,
            ReadyToSave
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public Game1()
        {
            // The graphics device manager must be created in the constructor so that the device
            // exists before Initialize and LoadContent run.
            graphics = new GraphicsDeviceManager(this);

            Content.RootDirectory = "Content";
            // A preferred size only; the device can apply a different one. For that reason layout
            // code reads GraphicsDevice.Viewport.TitleSafeArea rather than these numbers.
            graphics.PreferredBackBufferWidth = 1920;
            graphics.PreferredBackBufferHeight = 1080;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // The screen manager gets its own ContentManager rooted at Content, separate from the
            // game's Content property.
            screenManager = new ScreenManager(this);
            screenManager.content = new ContentManager(Services, "Content");

            gamerServicesComponent = new GamerServicesComponent(this);

            // Added as components, so base.Update and base.Draw drive them after this class's own
            // Update and Draw work on each frame.
            Components.Add(screenManager);
            Components.Add(gamerServicesComponent);

            // One slot per controller, PlayerIndex One through Four, mapped to indices 0 to 3.
            gamePadState = new GamePadState[4];
            previousGamePadState = new GamePadState[4];
            for (int i = 0; i < 4; i++)
            {
                // Starting from default states means no button counts as already held on the first
                // frame.
                previousGamePadState[i] = new GamePadState();
            }

            players = new List<Player>();
            levels = new List<Level>();

            // Update and Draw here only act in the PlayGame state. Until StartNewGame switches to
            // it, no level code runs and no level is drawn from this class.
            gameState = GameState.StartGame;

            showArrow = true;
            paused = false;

            // Create and clear lists
            wizardIcons = new List<Picture>();
            wizardHP = new List<InteractiveProgressBar>();
            wizardPlayerName = new List<InteractiveText>();
            wizardGoldCoins = new List<Picture>();
            wizardGoldCoinsText = new List<InteractiveText>();
            wizardDiamonds = new List<Picture>();
            wizardDiamondsText = new List<InteractiveText>();

            // Filled with pad indices by StartNewGame; until then every slot holds 0.
            interfaceGamePadIndex = new int[4];

            // In XNA, base.Initialize initializes the components and then calls LoadContent, so
            // the lists created above already exist when content loads.
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Level assets
            goblinsTile = Content.Load<Texture2D>(@"Sprites/Environment/Goblins/Tile");
            goblinsWall_01 = Content.Load<Texture2D>(@"Sprites/Environment/Goblins/Wall_01");
            goblinsWall_02 = Content.Load<Texture2D>(@"Sprites/Environment/Goblins/Wall_02");
            snakesTile = Content.Load<Texture2D>(@"Sprites/Environment/Snakes/Tile");
            snakesWall_01 = Content.Load<Texture2D>(@"Sprites/Environment/Snakes/Wall_01");
            snakesWall_02 = Content.Load<Texture2D>(@"Sprites/Environment/Snakes/Wall_02");
            evilTile = Content.Load<Texture2D>(@"Sprites/Environment/Evil/Tile");
            evilWall_01 = Content.Load<Texture2D>(@"Sprites/Environment/Evil/Wall_01");
            evilWall_02 = Content.Load<Texture2D>(@"Sprites/Environment/Evil/Wall_02");
            trapDoor_closed = Content.Load<Texture2D>(@"Sprites/Environment/TrapDoor_Closed");
            trapDoor_open = Content.Load<Texture2D>(@"Sprites/Environment/TrapDoor_Open");

            //Characters
            fireWizard_Idle_Left = Content.Load<Texture2D>(@"Sprites/Characters/Players/FireWizard/FireWizard_Idle_Left");
            // Every character has six textures: idle, attack or shoot, and walk, each facing left
            // and right. They are stored in public static fields for other classes to draw.
            fireWizard_Idle_Right = Content.Load<Texture2D>(@"Sprites/Characters/Players/FireWizard/FireWizard_Idle_Right");
            fireWizard_Shoot_Left = Content.Load<Texture2D>(@"Sprites/Characters/Players/FireWizard/FireWizard_Shoot_Left");
            fireWizard_Shoot_Right = Content.Load<Texture2D>(@"Sprites/Characters/Players/FireWizard/FireWizard_Shoot_Right");
            fireWizard_Walk_Left = Content.Load<Texture2D>(@"Sprites/Characters/Players/FireWizard/FireWizard_Walk_Left");
            fireWizard_Walk_Right = Content.Load<Texture2D>(@"Sprites/Characters/Players/FireWizard/FireWizard_Walk_Right");
            iceWizard_Idle_Left = Content.Load<Texture2D>(@"Sprites/Characters/Players/IceWizard/IceWizard_Idle_Left");
            iceWizard_Idle_Right = Content.Load<Texture2D>(@"Sprites/Characters/Players/IceWizard/IceWizard_Idle_Right");
            iceWizard_Shoot_Left = Content.Load<Texture2D>(@"Sprites/Characters/Players/IceWizard/IceWizard_Shoot_Left");
            iceWizard_Shoot_Right = Content.Load<Texture2D>(@"Sprites/Characters/Players/IceWizard/IceWizard_Shoot_Right");
            iceWizard_Walk_Left = Content.Load<Texture2D>(@"Sprites/Characters/Players/IceWizard/IceWizard_Walk_Left");
            iceWizard_Walk_Right = Content.Load<Texture2D>(@"Sprites/Characters/Players/IceWizard/IceWizard_Walk_Right");
            goblin_Idle_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/Goblin/Goblin_Idle_Left");
            goblin_Idle_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/Goblin/Goblin_Idle_Right");
            goblin_Attack_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/Goblin/Goblin_Attack_Left");
            goblin_Attack_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/Goblin/Goblin_Attack_Right");
            goblin_Walk_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/Goblin/Goblin_Walk_Left");
            goblin_Walk_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/Goblin/Goblin_Walk_Right");
            orc_Idle_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/Orc/Orc_Idle_Left");
            orc_Idle_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/Orc/Orc_Idle_Right");
            orc_Attack_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/Orc/Orc_Attack_Left");
            orc_Attack_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/Orc/Orc_Attack_Right");
            orc_Walk_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/Orc/Orc_Walk_Left");
            orc_Walk_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/Orc/Orc_Walk_Right");
            snake_Idle_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/Snake/Snake_Idle_Left");
            snake_Idle_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/Snake/Snake_Idle_Right");
            snake_Attack_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/Snake/Snake_Attack_Left");
            snake_Attack_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/Snake/Snake_Attack_Right");
            snake_Walk_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/Snake/Snake_Walk_Left");
            snake_Walk_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/Snake/Snake_Walk_Right");
            pacMonster_Idle_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/PacMonster/PacMonster_Idle_Left");
            pacMonster_Idle_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/PacMonster/PacMonster_Idle_Right");
            pacMonster_Attack_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/PacMonster/PacMonster_Attack_Left");
            pacMonster_Attack_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/PacMonster/PacMonster_Attack_Right");
            pacMonster_Walk_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/PacMonster/PacMonster_Walk_Left");
            pacMonster_Walk_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/PacMonster/PacMonster_Walk_Right");
            evilImp_Idle_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/EvilImp/Imp_Idle_Left");
            evilImp_Idle_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/EvilImp/Imp_Idle_Right");
            evilImp_Attack_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/EvilImp/Imp_Attack_Left");
            evilImp_Attack_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/EvilImp/Imp_Attack_Right");
            evilImp_Walk_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/EvilImp/Imp_Walk_Left");
            evilImp_Walk_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/EvilImp/Imp_Walk_Right");
            evilWizard_Idle_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/EvilWizard/EvilWizard_Idle_Left");
            evilWizard_Idle_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/EvilWizard/EvilWizard_Idle_Right");
            // The evil wizard's attack fields are filled from its Shoot textures.
            evilWizard_Attack_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/EvilWizard/EvilWizard_Shoot_Left");
            evilWizard_Attack_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/EvilWizard/EvilWizard_Shoot_Right");
            evilWizard_Walk_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/EvilWizard/EvilWizard_Walk_Left");
            evilWizard_Walk_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/EvilWizard/EvilWizard_Walk_Right");
            fireImp_Idle_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/FireImp/ImpFire_Idle_Left");
            fireImp_Idle_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/FireImp/ImpFire_Idle_Right");
            fireImp_Attack_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/FireImp/ImpFire_Attack_Left");
            fireImp_Attack_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/FireImp/ImpFire_Attack_Right");
            fireImp_Walk_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/FireImp/ImpFire_Walk_Left");
            fireImp_Walk_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/FireImp/ImpFire_Walk_Right");
            iceImp_Idle_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/IceImp/ImpIce_Idle_Left");
            iceImp_Idle_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/IceImp/ImpIce_Idle_Right");
            iceImp_Attack_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/IceImp/ImpIce_Attack_Left");
            iceImp_Attack_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/IceImp/ImpIce_Attack_Right");
            iceImp_Walk_Left = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/IceImp/ImpIce_Walk_Left");
            iceImp_Walk_Right = Content.Load<Texture2D>(@"Sprites/Characters/CPUs/IceImp/ImpIce_Walk_Right");

            // Shot
            fireball = Content.Load<Texture2D>(@"Sprites/Effects/Spells/Fireball");
            // Small variants of the two main spell projectiles are loaded next to the full-size
            // ones.
            fireball_small = Content.Load<Texture2D>(@"Sprites/Effects/Spells/Fireball_Small");
            iceBolt = Content.Load<Texture2D>(@"Sprites/Effects/Spells/IceBolt");
            iceBolt_small = Content.Load<Texture2D>(@"Sprites/Effects/Spells/IceBolt_Small");
            
            fireBlast = Content.Load<Texture2D>(@"Sprites/Effects/Spells/FireBlast");
            frostBlast = Content.Load<Texture2D>(@"Sprites/Effects/Spells/FrostBlast");
            iceShield = Content.Load<Texture2D>(@"Sprites/Effects/Spells/IceShield");
            greenBall = Content.Load<Texture2D>(@"Sprites/Effects/Spells/GreenBall");
            greenBlast = Content.Load<Texture2D>(@"Sprites/Effects/Spells/GreenBlast");
            fireball_imp = Content.Load<Texture2D>(@"Sprites/Effects/Spells/Fireball_Imp");
            iceball_imp = Content.Load<Texture2D>(@"Sprites/Effects/Spells/Iceball_Imp");

            // Effect
            fire = Content.Load<Texture2D>(@"Sprites/Effects/Fire");
            // The source textures for the pooled effects; the Effect instances made below are
            // created by EffectType, not handed a texture here.
            ice = Content.Load<Texture2D>(@"Sprites/Effects/Ice");
            flameExplosion = Content.Load<Texture2D>(@"Sprites/Effects/Spells/FlameExplosion");
            death = Content.Load<Texture2D>(@"Sprites/Effects/Death");
            green = Content.Load<Texture2D>(@"Sprites/Effects/Green");
            shadow = Content.Load<Texture2D>(@"Sprites/Effects/Shadow");

            // Hitpoints
            hitpointsBar = Content.Load<Texture2D>(@"Sprites/Effects/HitpointsBar");
            // A frame texture and a fill texture for hitpoints.
            hitpoints = Content.Load<Texture2D>(@"Sprites/Effects/Hitpoints");

            // Arrow
            arrow = Content.Load<Texture2D>(@"Sprites/Effects/Arrow");

            // Player glow
            playerGlowBlue = Content.Load<Texture2D>(@"Sprites/Effects/PlayerGlow_Blue");
            // One glow colour per pad slot, matching the blue, red, green and purple player name
            // colours set in StartNewGame.
            playerGlowRed = Content.Load<Texture2D>(@"Sprites/Effects/PlayerGlow_Red");
            playerGlowGreen = Content.Load<Texture2D>(@"Sprites/Effects/PlayerGlow_Green");
            playerGlowPurple = Content.Load<Texture2D>(@"Sprites/Effects/PlayerGlow_Purple");

            // Token assets
            key = Content.Load<Texture2D>(@"Sprites/Environment/Tokens/Key");
            // Token textures, also used by the HUD gold and gem icons.
            goldCoin = Content.Load<Texture2D>(@"Sprites/Environment/Tokens/GoldCoin");
            fireGem = Content.Load<Texture2D>(@"Sprites/Environment/Tokens/FireGem");
            iceGem = Content.Load<Texture2D>(@"Sprites/Environment/Tokens/IceGem");

            // Player icons
            fireWizard_Icon = Content.Load<Texture2D>(@"Sprites/Screens/Game Interface/FireWizard_Icon");
            // The HUD icon drawn in a player's corner is chosen by the wizard's name in
            // StartNewGame.
            iceWizard_Icon = Content.Load<Texture2D>(@"Sprites/Screens/Game Interface/IceWizard_Icon");

            // WizardHitpoints
            wizardHitpoints = Content.Load<Texture2D>(@"Sprites/Screens/Game Interface/WizardHitpoints");
            // The background, frame and fill used by each player's HUD health bar.
            wizardHitpointsFrame = Content.Load<Texture2D>(@"Sprites/Screens/Game Interface/WizardHitpoints_Frame");
            wizardHitpointsBar = Content.Load<Texture2D>(@"Sprites/Screens/Game Interface/WizardHitpoints_Bar");

            // Drawn once per remaining life beside each player's icon.
            heart = Content.Load<Texture2D>(@"Sprites/Screens/Game Interface/Heart");

            // Effect
            fireEffect = new List<Effect>();
            iceEffect = new List<Effect>();
            explosionEffect = new List<Effect>();
            deathEffect = new List<Effect>();
            greenEffect = new List<Effect>();
            // Twenty effects per type are created up front and reused round-robin by PlayEffect. A
            // twenty-first effect of one type reuses the oldest instance, restarting it.
            for(int i = 0; i < 20; i++)
            {
                fireEffect.Add(new Effect(EffectType.Fire));
                iceEffect.Add(new Effect(EffectType.Ice));
                explosionEffect.Add(new Effect(EffectType.FlameExplosion));
                deathEffect.Add(new Effect(EffectType.Death));
                greenEffect.Add(new Effect(EffectType.Green));
            }

            // CPU Hitpoints
            CPUHitpoints = new InteractiveProgressBar(Content.Load<Texture2D>(@"Sprites/Screens/Game Interface/CPUHitpoints"), Vector2.Zero, null, null, Vector2.Zero, SelectionType.None, 0.999f, -1, Color.White, Color.White, Content.Load<Texture2D>(@"Sprites/Screens/Game Interface/CPUHitpointsBar"), 2);
            
            // Load Fonts
            font = Content.Load<SpriteFont>(@"Fonts/Kirsty");

            // Levels text
            levelText = new InteractiveText(@"Level -1", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Center.X, GraphicsDevice.Viewport.TitleSafeArea.Top) - new Vector2((font.MeasureString("Level -1").X * 0.8f * 0.8f) / 2f, 0), Color.White, Color.White, 0.999999f, SelectionType.None, -1, font, 0.8f, true);

            // Initialize audio
            audioEngine = new AudioEngine(@"Content/Audio/GameAudio.xgs");
            waveBank = new WaveBank(audioEngine, @"Content/Audio/Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, @"Content/Audio/Sound Bank.xsb");

            // The music cues are fetched up front so StartNewGame can stop the menu music without
            // looking it up.
            upgradesMusicCue = soundBank.GetCue("UpgradesMusic");

            menuMusicCue = soundBank.GetCue("MenuMusic");

            gameMusicCue = soundBank.GetCue("GameMusic");
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// game-specific content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Exit is checked before any input is read, but the rest of this frame still runs
            // after it.
            if(quitPlz == true)
                Exit();

            // Every pad is read on every frame, whether or not a player is using it.
            gamePadState[0] = GamePad.GetState(PlayerIndex.One);
            gamePadState[1] = GamePad.GetState(PlayerIndex.Two);
            gamePadState[2] = GamePad.GetState(PlayerIndex.Three);
            gamePadState[3] = GamePad.GetState(PlayerIndex.Four);

            // Refreshed before HandleCamera, which reads the static copy instead of the viewport.
            titleSafeArea = GraphicsDevice.Viewport.TitleSafeArea;
            
            // Only PlayGame has per-frame logic here; all other states rely on the components
            // updated in base.Update.
            switch (gameState)
            {
                case GameState.PlayGame:
                    // The camera is updated even while paused, so offset stays in step with the
                    // players' positions.
                    HandleCamera();

                    // Pausing freezes only the level; the HUD and the respawn countdown below keep
                    // running.
                    if(paused == false)
                        levels[currentLevel].Update(gamePadState, previousGamePadState, GraphicsDevice.Viewport.TitleSafeArea);

                    // Copies each player's hitpoints, gold and diamonds into the HUD widgets for
                    // this frame.
                    UpdateGameInterface();

                    // Respawn applies only to a solo game, when the one player is dead but still
                    // has lives. In multiplayer these conditions fail and no respawn happens here.
                    if(players[0].Hitpoints <= 0 && players.Count == 1 && players[0].Lives > 0)
                    {
                        // Decremented once per frame, so the default of 200 gives a delay of 200
                        // Update calls.
                        respawnTimeLeft--;
                        if(respawnTimeLeft <= 0)
                        {
                            // Restores full hitpoints and moves the player back to the level's
                            // start point.
                            players[0].Hitpoints = players[0].MaxHitpoints;
                            players[0].GridPosition = levels[currentLevel].StartPoint;
                        }
                    }
                    break;
            }

            // A pending start request is handled after the level update, so the new game's first
            // level runs its update on the next frame.
            if(startPlz == true)
            {
                // With no level chosen, the game starts at level 1 without starting game music
                // here.
                if(levelSelected == -1)
                    StartNewGame(1);
                else
                {
                    // A chosen level other than 1 starts a new GameMusic cue, since a cue that has
                    // already played cannot be played again.
                    if(levelSelected != 1)
                    {
                        gameMusicCue = soundBank.GetCue("GameMusic");
                        gameMusicCue.Play();
                    }
                    StartNewGame(levelSelected);
                    // Reset so that a later start request with no selection goes back to level 1.
                    levelSelected = -1;
                }
            }

            // Copied only after every consumer of this frame's input has run, so next frame's
            // comparisons see exactly this frame's state.
            for(int i = 0; i < 4; i++)
                previousGamePadState[i] = gamePadState[i];
            
            // XACT needs this call every frame to advance cue playback.
            audioEngine.Update();

            // Each call advances its state machine by at most one step, so a save or load takes
            // several frames to finish.
            UpdateSaving();
            UpdateLoading();

            // Runs the components, including the screen manager, after the game logic above.
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Cleared to black so areas outside the level stay dark.
            GraphicsDevice.Clear(Color.Black);

            // FrontToBack sorts sprites by layer depth before drawing, so the order of the Draw
            // calls below does not decide overlap. The HUD's depths near 1 place it over the level
            // sprites.
            spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend);

            switch (gameState)
            {
                case GameState.PlayGame:
                    // The level draws its own tiles and characters; everything after this is
                    // overlay.
                    levels[currentLevel].Draw(spriteBatch);

                    // Effect
                    foreach(Effect effect in fireEffect)
                        effect.Draw(spriteBatch);
                    foreach(Effect effect in iceEffect)
                        effect.Draw(spriteBatch);
                    foreach(Effect effect in explosionEffect)
                        effect.Draw(spriteBatch);
                    foreach(Effect effect in deathEffect)
                        effect.Draw(spriteBatch);
                    foreach(Effect effect in greenEffect)
                        effect.Draw(spriteBatch);

                    // Arrow
                    if(showArrow == true)
                    {
                        if(levels[currentLevel].Open == true)
                        {
                            // ExitBounds is in level coordinates; adding offset moves it to screen
                            // coordinates before the title-safe area test. The arrow is shown only
                            // when no part of the exit is visible.
                            if(!GraphicsDevice.Viewport.TitleSafeArea.Intersects(new Rectangle(levels[currentLevel].ExitBounds.X + (int)offset.X, levels[currentLevel].ExitBounds.Y + (int)offset.Y, levels[currentLevel].ExitBounds.Width, levels[currentLevel].ExitBounds.Height)))
                            {
                                // GetAngle(target, centre) is the direction from the target to the
                                // screen centre; adding PI reverses it into the direction from the
                                // centre toward the target.
                                float arrowAngle = GetAngle(new Vector2(levels[currentLevel].ExitBounds.Center.X, levels[currentLevel].ExitBounds.Center.Y) + offset, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Center.X, GraphicsDevice.Viewport.TitleSafeArea.Center.Y)) + (float)Math.PI;
                                // The arrow sits on a circle around the safe-area centre with
                                // radius half the safe height minus the arrow width, and is
                                // rotated about its own centre to face the target. With a safe
                                // height of 1000 and an arrow 64 wide, the radius is 436.
                                spriteBatch.Draw(arrow, new Vector2((float)Math.Cos(arrowAngle), (float)Math.Sin(arrowAngle)) * ((GraphicsDevice.Viewport.TitleSafeArea.Height / 2) - arrow.Width) + new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Center.X, GraphicsDevice.Viewport.TitleSafeArea.Center.Y), null, Color.White, arrowAngle, new Vector2(arrow.Width / 2, arrow.Height / 2), 1.0f, SpriteEffects.None, 0.9999f);
                            }
                        }
                        else 
                        {
                            if(levels[currentLevel].Key != null)
                            {
                                // Unlike the exit, the key is tested as a single point against the
                                // safe-area edges, with the edges counted as on-screen.
                                if(!(levels[currentLevel].Key.Position.X + offset.X >= GraphicsDevice.Viewport.TitleSafeArea.X && levels[currentLevel].Key.Position.X + offset.X <= GraphicsDevice.Viewport.TitleSafeArea.Right && levels[currentLevel].Key.Position.Y + offset.Y >= GraphicsDevice.Viewport.TitleSafeArea.Y && levels[currentLevel].Key.Position.Y + offset.Y <= GraphicsDevice.Viewport.TitleSafeArea.Bottom))
                                {
                                    float arrowAngle = GetAngle(new Vector2(levels[currentLevel].Key.Position.X, levels[currentLevel].Key.Position.Y) + offset, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Center.X, GraphicsDevice.Viewport.TitleSafeArea.Center.Y)) + (float)Math.PI;
                                    spriteBatch.Draw(arrow, new Vector2((float)Math.Cos(arrowAngle), (float)Math.Sin(arrowAngle)) * ((GraphicsDevice.Viewport.TitleSafeArea.Height / 2) - arrow.Width) + new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Center.X, GraphicsDevice.Viewport.TitleSafeArea.Center.Y), null, Color.White, arrowAngle, new Vector2(arrow.Width / 2, arrow.Height / 2), 1.0f, SpriteEffects.None, 0.9999f);
                                }
                            }
                            else
                            {
                                // Same point test and arrow placement as for the key, aimed at the
                                // boss.
                                if(!(levels[currentLevel].Boss.Position.X + offset.X >= GraphicsDevice.Viewport.TitleSafeArea.X && levels[currentLevel].Boss.Position.X + offset.X <= GraphicsDevice.Viewport.TitleSafeArea.Right && levels[currentLevel].Boss.Position.Y + offset.Y >= GraphicsDevice.Viewport.TitleSafeArea.Y && levels[currentLevel].Boss.Position.Y + offset.Y <= GraphicsDevice.Viewport.TitleSafeArea.Bottom))
                                {
                                    float arrowAngle = GetAngle(new Vector2(levels[currentLevel].Boss.Position.X, levels[currentLevel].Boss.Position.Y) + offset, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Center.X, GraphicsDevice.Viewport.TitleSafeArea.Center.Y)) + (float)Math.PI;
                                    spriteBatch.Draw(arrow, new Vector2((float)Math.Cos(arrowAngle), (float)Math.Sin(arrowAngle)) * ((GraphicsDevice.Viewport.TitleSafeArea.Height / 2) - arrow.Width) + new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Center.X, GraphicsDevice.Viewport.TitleSafeArea.Center.Y), null, Color.White, arrowAngle, new Vector2(arrow.Width / 2, arrow.Height / 2), 1.0f, SpriteEffects.None, 0.9999f);
                                }
                            }
                        }
                    }

                    // Game Interface
                    // Draw icons
                    foreach(Picture wizardIcon in wizardIcons)
                        wizardIcon.Draw(spriteBatch);

                    // Draw HP
                    foreach(InteractiveProgressBar wizardHitpoints in wizardHP)
                        wizardHitpoints.Draw(spriteBatch);

                    // Draw playerName
                    foreach(InteractiveText wizardName in wizardPlayerName)
                        wizardName.Draw(spriteBatch);

                    // Draw goldCoin icon
                    foreach(Picture wizardGoldCoin in wizardGoldCoins)
                        wizardGoldCoin.Draw(spriteBatch);

                    // Draw goldCoin
                    foreach(InteractiveText wizardGoldCoinText in wizardGoldCoinsText)
                        wizardGoldCoinText.Draw(spriteBatch);

                    // Draw diamond icon
                    foreach(Picture wizardDiamond in wizardDiamonds)
                        wizardDiamond.Draw(spriteBatch);

                    // Draw diamond
                    foreach(InteractiveText wizardDiamondText in wizardDiamondsText)
                        wizardDiamondText.Draw(spriteBatch);

                    // Draw level text
                    levelText.Draw(spriteBatch);

                    // Draw CPU hitpoints
                    foreach(CPU cpu in levels[currentLevel].CPUS)
                    {
                        // Only living CPUs get a bar. The one shared bar is moved, filled and
                        // drawn once per CPU.
                        if(cpu.Hitpoints > 0)
                        {
                            // The bar is placed 75 pixels left of the CPU's centre and half its
                            // frame height above it, in screen coordinates via offset.
                            CPUHitpoints.Position = new Vector2(cpu.Position.X, cpu.Position.Y) + offset - new Vector2(75, cpu.FrameSize.Y / 2);
                            // The fill is a fraction of maximum: 30 of 120 hitpoints gives 0.25.
                            // The float cast keeps integer division from rounding it to 0.
                            CPUHitpoints.Value = (float)cpu.Hitpoints / cpu.MaxHitpoints;
                            CPUHitpoints.Draw(spriteBatch);
                        }
                    }

                    // Draw boss hitpoints
                    if(levels[currentLevel].Boss != null)
                    {
                        if(levels[currentLevel].Boss.Hitpoints > 0)
                        {
                            CPUHitpoints.Position = new Vector2(levels[currentLevel].Boss.Position.X, levels[currentLevel].Boss.Position.Y) + offset - new Vector2(75, levels[currentLevel].Boss.FrameSize.Y / 2);
                            CPUHitpoints.Value = (float)levels[currentLevel].Boss.Hitpoints / levels[currentLevel].Boss.MaxHitpoints;
                            CPUHitpoints.Draw(spriteBatch);
                        }
                    }

                    // Draw lives
                    foreach(Player player in players)
                    {
                        // Hearts go in the corner of the player's pad index. Left corners grow
                        // rightward and right corners grow leftward, 50 pixels apart, below the
                        // icon.
                        switch (player.PlayerIndex)
                        {
                            case 0:
                                for(int i = 0; i < player.Lives; i++)
                                    spriteBatch.Draw(heart, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width + 10 + (i * 50), GraphicsDevice.Viewport.TitleSafeArea.Top + 150), null, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0.999f);
                                break;
                            case 1:
                                for(int i = 0; i < player.Lives; i++)
                                    spriteBatch.Draw(heart, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - heart.Width - 25 - (i * 50), GraphicsDevice.Viewport.TitleSafeArea.Top + 150), null, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0.999f);                                
                                break;
                            case 2:
                                for(int i = 0; i < player.Lives; i++)
                                    spriteBatch.Draw(heart, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width + 10 + (i * 50), GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height + 150), null, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0.999f);
                                break;
                            case 3:
                                for(int i = 0; i < player.Lives; i++)
                                    spriteBatch.Draw(heart, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - heart.Width - 25 - (i * 50), GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height + 150), null, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0.999f);
                                break;
                        }
                    }
                    break;
            }

            // With FrontToBack sorting, nothing is drawn until End, which sorts the whole batch
            // and then draws it.
            spriteBatch.End();

            // Components such as the screen manager draw after this batch has ended, so they draw
            // over the game scene.
            base.Draw(gameTime);
        }

        /// <summary>
        /// Returns the direction from pointA to pointB in radians, in the range 0 to 2π, with y
        /// growing downward as on screen. Each quadrant uses an arctangent of a non-negative ratio
        /// plus a quarter-turn offset. For A=(0,0) and B=(10,10) the third branch gives π/4. For
        /// A=(10,0) and B=(0,10) the fourth branch gives π/4+π/2=3π/4.
        /// </summary>
        public static float GetAngle(Vector2 pointA, Vector2 pointB)
        {
            float angle;

            if(pointA.X >= pointB.X && pointA.Y >= pointB.Y)
            {
                // B is up-left of A or level with it, so the angle falls between π and 1.5π.
                angle = (float)Math.Atan((pointA.Y - pointB.Y) / (pointA.X - pointB.X)) + (float)Math.PI;
            }
            else if(pointA.X <= pointB.X && pointA.Y >= pointB.Y)
            {
                // B is up-right, so the ratio is taken as dx over dy and offset by 1.5π, giving
                // 1.5π to 2π.
                angle = (float)Math.Atan((pointB.X - pointA.X) / (pointA.Y - pointB.Y)) + ((float)Math.PI * 1.5f);
            }
            else if(pointA.X <= pointB.X && pointA.Y <= pointB.Y)
            {
                // B is down-right, so the plain arctangent of dy over dx gives 0 to π/2.
                angle = (float)Math.Atan((pointB.Y - pointA.Y) / (pointB.X - pointA.X));
            }
            else if(pointA.X >= pointB.X && pointA.Y <= pointB.Y)
            {
                // B is down-left, so dx over dy is offset by π/2, giving π/2 to π.
                angle = (float)Math.Atan((pointA.X - pointB.X) / (pointB.Y - pointA.Y)) + ((float)Math.PI / 2f);
            }
            else angle = -1;

            return angle;
        }

        /// <summary>
        /// Euclidean distance: from (0,0) to (3,4) it is √(9+16)=5.
        /// </summary>
        public static float GetDistance(Vector2 pointA, Vector2 pointB)
        {
            return (float)Math.Sqrt(Math.Pow((pointA.X - pointB.X), 2) + Math.Pow((pointA.Y - pointB.Y), 2));
        }

        /// <summary>
        /// Starts the next effect in the pool for the given type. The current level's GridSize.Y is
        /// passed on, so a level must be loaded. A layerDepth of -1 is passed through unchanged to
        /// Effect.Play.
        /// </summary>
        public static void PlayEffect(EffectType effectType, Vector2 position, float rotation, float scale, Color tint, float layerDepth = -1)
        {
            switch(effectType)
            {
                case EffectType.Fire:
                    fireEffect[nextFire].Play(position, levels[currentLevel].GridSize.Y, rotation, scale, tint, layerDepth);
                    // Advancing after use and wrapping at Count cycles through all twenty pooled
                    // effects before any is reused.
                    nextFire++;
                    if(nextFire == fireEffect.Count)
                        nextFire = 0;
                    break;
                case EffectType.Ice:
                    iceEffect[nextIce].Play(position, levels[currentLevel].GridSize.Y, rotation, scale, tint, layerDepth);
                    nextIce++;
                    if(nextIce == iceEffect.Count)
                        nextIce = 0;
                    break;
                case EffectType.FlameExplosion:
                    explosionEffect[nextExplosion].Play(position, levels[currentLevel].GridSize.Y, rotation, scale, tint, layerDepth);
                    nextExplosion++;
                    if(nextExplosion == explosionEffect.Count)
                        nextExplosion = 0;
                    break;
                case EffectType.Death:
                    deathEffect[nextDeath].Play(position, levels[currentLevel].GridSize.Y, rotation, scale, tint, layerDepth);
                    nextDeath++;
                    if(nextDeath == deathEffect.Count)
                        nextDeath = 0;

                    // Only the death effect also plays a sound cue.
                    soundBank.PlayCue("DeathSound");
                    break;
                case EffectType.Green:
                    greenEffect[nextGreen].Play(position, levels[currentLevel].GridSize.Y, rotation, scale, tint, layerDepth);
                    nextGreen++;
                    if(nextGreen == greenEffect.Count)
                        nextGreen = 0;
                    break;
            }
        }

        /// <summary>
        /// Moves to the next level if there is one; at the last index nothing changes. Each player
        /// with lives left is spawned into the new level. The level is then told which wizard types
        /// are present so it can set up its tokens.
        /// </summary>
        public static void ChangeLevel()
        {
            bool hasFireWizard = false, hasIceWizard = false;

            if(currentLevel < levels.Count - 1)
            {
                // Incremented before spawning, so SpawnPlayer and SetTokens act on the new level.
                currentLevel++;
                foreach(Player player in players)
                {
                    // Players with no lives left are not spawned, though they stay in the players
                    // list.
                    if(player.Lives > 0)
                    {
                        levels[currentLevel].SpawnPlayer(player);
                        // Matched by exact name string; any other name marks neither wizard type
                        // as present.
                        if(player.Name == "FireWizard")
                            hasFireWizard = true;
                        else if(player.Name == "IceWizard")
                            hasIceWizard = true;
                    }
                }

                levels[currentLevel].SetTokens(hasFireWizard, hasIceWizard);
            }
        }

        /// <summary>
        /// Toggles the flag; Update reads it to skip the level update.
        /// </summary>
        public static void Pause()
        {
            paused = !paused;
        }

        /// <summary>
        /// Builds a new run: stops the menu music, creates all thirty levels, enters the chosen
        /// level and rebuilds the HUD for the current players. For level 12, currentLevel becomes
        /// 10, ChangeLevel raises it to 11, and that entry was loaded from "Game/Level 12" with the
        /// Snakes theme.
        /// </summary>
        public void StartNewGame(int level)
        {
            // Immediate stop cuts the menu music at once instead of letting it play out.
            menuMusicCue.Stop(AudioStopOptions.Immediate);

            currentLevel = level - 2;

            // Levels are rebuilt on every new game, so no state carries over from an earlier run.
            levels.Clear();
            // Levels 1 to 10 use the Goblins theme, 11 to 20 Snakes and 21 to 30 Evil; each asset
            // name uses the 1-based level number.
            for(int i = 0; i < 10; i++)
                levels.Add(new Level(@"Game/Level " + (i + 1), LevelTheme.Goblins));
            for(int i = 10; i < 20; i++)
                levels.Add(new Level(@"Game/Level " + (i + 1), LevelTheme.Snakes));
            for(int i = 20; i < 30; i++)
                levels.Add(new Level(@"Game/Level " + (i + 1), LevelTheme.Evil));

            // The players are spawned here, before the HUD is built; the HUD depends only on the
            // players list.
            ChangeLevel();

            // Cleared so that repeated games do not stack HUD entries from earlier runs.
            wizardIcons.Clear();
            wizardHP.Clear();
            wizardPlayerName.Clear();
            wizardGoldCoins.Clear();
            wizardGoldCoinsText.Clear();
            wizardDiamonds.Clear();
            wizardDiamondsText.Clear();

            // -1 matches no PlayerIndex, so HUD slots beyond the player count update nothing.
            for(int i = 0; i < 4; i++)
                interfaceGamePadIndex[i] = -1;

            // Slot i gets player i's pad index. The screen corner comes from the pad index: 0
            // top-left blue, 1 top-right red, 2 bottom-left green, 3 bottom-right purple.
            for(int i = 0; i < players.Count; i++)
            {
                interfaceGamePadIndex[i] = players[i].PlayerIndex;

                switch(players[i].Name)
                {
                    case "FireWizard":
                        switch (players[i].PlayerIndex)
                        {
                            case 0:
                                // Every layout offset is measured from fireWizard_Icon's size, for
                                // ice wizards too, so both wizard types line up the same way.
                                wizardIcons.Add(new Picture(fireWizard_Icon, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left, GraphicsDevice.Viewport.TitleSafeArea.Top), 0.999999f, 255));
                                wizardHP.Add(new InteractiveProgressBar(wizardHitpoints, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width, GraphicsDevice.Viewport.TitleSafeArea.Top + 60), wizardHitpointsFrame, null, Vector2.Zero, SelectionType.AddFrame, 0.999999f, -1, Color.White, Color.White, wizardHitpointsBar, 2));
                                wizardPlayerName.Add(new InteractiveText(@"Player 1", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width, GraphicsDevice.Viewport.TitleSafeArea.Top), Color.Blue, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.6f, true));
                                wizardGoldCoins.Add(new Picture(goldCoin, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width, GraphicsDevice.Viewport.TitleSafeArea.Top + 90), 0.999f, 255));
                                // The initial text is replaced by the gold count in
                                // UpdateGameInterface on the first PlayGame frame.
                                wizardGoldCoinsText.Add(new InteractiveText(@"-1", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width + 60, GraphicsDevice.Viewport.TitleSafeArea.Top + 105), Color.White, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.5f, true));
                                wizardDiamonds.Add(new Picture(fireGem, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width + 100, GraphicsDevice.Viewport.TitleSafeArea.Top + 82), 0.999f, 255));
                                wizardDiamondsText.Add(new InteractiveText(@"-1", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width + 180, GraphicsDevice.Viewport.TitleSafeArea.Top + 105), Color.White, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.5f, true));
                                break;
                            case 1:
                                wizardIcons.Add(new Picture(fireWizard_Icon, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width, GraphicsDevice.Viewport.TitleSafeArea.Top), 0.999999f, 255));
                                // On the right-hand corners the bar is shifted left by the frame
                                // width, so it ends at the icon's left edge.
                                wizardHP.Add(new InteractiveProgressBar(wizardHitpoints, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - wizardHitpointsFrame.Width, GraphicsDevice.Viewport.TitleSafeArea.Top + 60), wizardHitpointsFrame, null, Vector2.Zero, SelectionType.AddFrame, 0.999999f, -1, Color.White, Color.White, wizardHitpointsBar, 2));
                                wizardPlayerName.Add(new InteractiveText(@"Player 2", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - 180, GraphicsDevice.Viewport.TitleSafeArea.Top), Color.Red, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.6f, true));
                                wizardGoldCoins.Add(new Picture(goldCoin, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - 90, GraphicsDevice.Viewport.TitleSafeArea.Top + 90), 0.999f, 255));
                                wizardGoldCoinsText.Add(new InteractiveText(@"-1", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - 135, GraphicsDevice.Viewport.TitleSafeArea.Top + 105), Color.White, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.5f, true));
                                wizardDiamonds.Add(new Picture(fireGem, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - 225, GraphicsDevice.Viewport.TitleSafeArea.Top + 82), 0.999f, 255));
                                wizardDiamondsText.Add(new InteractiveText(@"-1", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - 255, GraphicsDevice.Viewport.TitleSafeArea.Top + 105), Color.White, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.5f, true));
                                break;
                            case 2:
                                wizardIcons.Add(new Picture(fireWizard_Icon, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height), 0.999999f, 255));
                                wizardHP.Add(new InteractiveProgressBar(wizardHitpoints, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height + 60), wizardHitpointsFrame, null, Vector2.Zero, SelectionType.AddFrame, 0.999999f, -1, Color.White, Color.White, wizardHitpointsBar, 2));
                                wizardPlayerName.Add(new InteractiveText(@"Player 3", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height), Color.Green, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.6f, true));
                                wizardGoldCoins.Add(new Picture(goldCoin, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height + 90), 0.999f, 255));
                                wizardGoldCoinsText.Add(new InteractiveText(@"-1", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width + 60, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height + 105), Color.White, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.5f, true));
                                wizardDiamonds.Add(new Picture(fireGem, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width + 100, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height + 82), 0.999f, 255));
                                wizardDiamondsText.Add(new InteractiveText(@"-1", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width + 180, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height + 105), Color.White, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.5f, true));
                                break;
                            case 3:
                                wizardIcons.Add(new Picture(fireWizard_Icon, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height), 0.999999f, 255));
                                wizardHP.Add(new InteractiveProgressBar(wizardHitpoints, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - wizardHitpointsFrame.Width, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height + 60), wizardHitpointsFrame, null, Vector2.Zero, SelectionType.AddFrame, 0.999999f, -1, Color.White, Color.White, wizardHitpointsBar, 2));
                                wizardPlayerName.Add(new InteractiveText(@"Player 4", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - 180, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height), Color.Purple, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.6f, true));
                                wizardGoldCoins.Add(new Picture(goldCoin, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - 90, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height + 90), 0.999f, 255));
                                wizardGoldCoinsText.Add(new InteractiveText(@"-1", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - 135, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height + 105), Color.White, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.5f, true));
                                wizardDiamonds.Add(new Picture(fireGem, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - 225, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height + 82), 0.999f, 255));
                                wizardDiamondsText.Add(new InteractiveText(@"-1", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - 255, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height + 105), Color.White, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.5f, true));
                                break;
                        }
                        break;
                    case "IceWizard":
                        // Ice wizard layouts match the fire wizard ones except for the icon and
                        // the gem texture.
                        switch (players[i].PlayerIndex)
                        {
                            case 0:
                                wizardIcons.Add(new Picture(iceWizard_Icon, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left, GraphicsDevice.Viewport.TitleSafeArea.Top), 0.999999f, 255));
                                wizardHP.Add(new InteractiveProgressBar(wizardHitpoints, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width, GraphicsDevice.Viewport.TitleSafeArea.Top + 60), wizardHitpointsFrame, null, Vector2.Zero, SelectionType.AddFrame, 0.999999f, -1, Color.White, Color.White, wizardHitpointsBar, 2));
                                wizardPlayerName.Add(new InteractiveText(@"Player 1", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width, GraphicsDevice.Viewport.TitleSafeArea.Top), Color.Blue, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.6f, true));
                                wizardGoldCoins.Add(new Picture(goldCoin, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width, GraphicsDevice.Viewport.TitleSafeArea.Top + 90), 0.999f, 255));
                                wizardGoldCoinsText.Add(new InteractiveText(@"-1", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width + 60, GraphicsDevice.Viewport.TitleSafeArea.Top + 105), Color.White, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.5f, true));
                                wizardDiamonds.Add(new Picture(iceGem, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width + 100, GraphicsDevice.Viewport.TitleSafeArea.Top + 82), 0.999f, 255));
                                wizardDiamondsText.Add(new InteractiveText(@"-1", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width + 180, GraphicsDevice.Viewport.TitleSafeArea.Top + 105), Color.White, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.5f, true));
                                break;
                            case 1:
                                wizardIcons.Add(new Picture(iceWizard_Icon, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width, GraphicsDevice.Viewport.TitleSafeArea.Top), 0.999999f, 255));
                                wizardHP.Add(new InteractiveProgressBar(wizardHitpoints, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - wizardHitpointsFrame.Width, GraphicsDevice.Viewport.TitleSafeArea.Top + 60), wizardHitpointsFrame, null, Vector2.Zero, SelectionType.AddFrame, 0.999999f, -1, Color.White, Color.White, wizardHitpointsBar, 2));
                                wizardPlayerName.Add(new InteractiveText(@"Player 2", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - 180, GraphicsDevice.Viewport.TitleSafeArea.Top), Color.Red, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.6f, true));
                                wizardGoldCoins.Add(new Picture(goldCoin, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - 90, GraphicsDevice.Viewport.TitleSafeArea.Top + 90), 0.999f, 255));
                                wizardGoldCoinsText.Add(new InteractiveText(@"-1", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - 135, GraphicsDevice.Viewport.TitleSafeArea.Top + 105), Color.White, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.5f, true));
                                wizardDiamonds.Add(new Picture(iceGem, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - 225, GraphicsDevice.Viewport.TitleSafeArea.Top + 82), 0.999f, 255));
                                wizardDiamondsText.Add(new InteractiveText(@"-1", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - 255, GraphicsDevice.Viewport.TitleSafeArea.Top + 105), Color.White, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.5f, true));
                                break;
                            case 2:
                                wizardIcons.Add(new Picture(iceWizard_Icon, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height), 0.999999f, 255));
                                wizardHP.Add(new InteractiveProgressBar(wizardHitpoints, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height + 60), wizardHitpointsFrame, null, Vector2.Zero, SelectionType.AddFrame, 0.999999f, -1, Color.White, Color.White, wizardHitpointsBar, 2));
                                wizardPlayerName.Add(new InteractiveText(@"Player 3", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height), Color.Green, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.6f, true));
                                wizardGoldCoins.Add(new Picture(goldCoin, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height + 90), 0.999f, 255));
                                wizardGoldCoinsText.Add(new InteractiveText(@"-1", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width + 60, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height + 105), Color.White, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.5f, true));
                                wizardDiamonds.Add(new Picture(iceGem, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width + 100, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height + 82), 0.999f, 255));
                                wizardDiamondsText.Add(new InteractiveText(@"-1", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Left + fireWizard_Icon.Width + 180, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height + 105), Color.White, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.5f, true));
                                break;
                            case 3:
                                wizardIcons.Add(new Picture(iceWizard_Icon, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height), 0.999999f, 255));
                                wizardHP.Add(new InteractiveProgressBar(wizardHitpoints, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - wizardHitpointsFrame.Width, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height + 60), wizardHitpointsFrame, null, Vector2.Zero, SelectionType.AddFrame, 0.999999f, -1, Color.White, Color.White, wizardHitpointsBar, 2));
                                wizardPlayerName.Add(new InteractiveText(@"Player 4", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - 180, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height), Color.Purple, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.6f, true));
                                wizardGoldCoins.Add(new Picture(goldCoin, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - 90, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height + 90), 0.999f, 255));
                                wizardGoldCoinsText.Add(new InteractiveText(@"-1", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - 135, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height + 105), Color.White, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.5f, true));
                                wizardDiamonds.Add(new Picture(iceGem, new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - 225, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height + 82), 0.999f, 255));
                                wizardDiamondsText.Add(new InteractiveText(@"-1", new Vector2(GraphicsDevice.Viewport.TitleSafeArea.Right - fireWizard_Icon.Width - 255, GraphicsDevice.Viewport.TitleSafeArea.Bottom - fireWizard_Icon.Height + 105), Color.White, Color.White, 0.999f, SelectionType.None, -1, Content.Load<SpriteFont>("Fonts/Kirsty"), 0.5f, true));
                                break;
                        }
                        break;
                }

                // Activates the bar just added for this player.
                wizardHP[wizardHP.Count - 1].Active = true;
            }

            // Switching to PlayGame enables the level logic in Update and Draw. Clearing startPlz
            // stops Update from calling this again.
            gameState = GameState.PlayGame;
            startPlz = false;
        }

        /// <summary>
        /// Takes a player out of both the game and the current level. If that player was
        /// controlling the menus, control passes to the first remaining player, so at least one
        /// player must remain.
        /// </summary>
        internal static void RemovePlayer(Player player)
        {
            // Remove Player
            players.Remove(player);
            levels[currentLevel].Players.Remove(player);

            if(screenManager.playerIndex == player.PlayerIndex)
            {
                screenManager.playerIndex = players[0].PlayerIndex;
                screenManager.controllingPlayer = players[0].PlayerIndex;
            }
        }



        /// <summary>
        /// Only queues a save, and only when neither a save nor a load is in progress. It starts at
        /// opening the container, so a storage device already chosen is reused; if none was chosen,
        /// the machine falls back to showing the selector.
        /// </summary>
        public static void SaveData()
        {
            if(savingState == SavingState.NotSaving && loadingState == LoadingState.NotLoading)
                savingState = SavingState.ReadyToOpenStorageContainer;
        }
        /// <summary>
        /// Only queues a load, with the same rules as SaveData.
        /// </summary>
        public static void LoadData()
        {
            if(loadingState == LoadingState.NotLoading && savingState == SavingState.NotSaving)
                loadingState = LoadingState.ReadyToOpenStorageContainer;
        }

        /// <summary>
        /// Centres the view on the average position of the counted players and clamps it so the
        /// view does not go past the level edges. The result is stored in offset, which Draw adds
        /// to level coordinates. In a solo game the dead player is still counted while lives
        /// remain.
        /// </summary>
        public static void HandleCamera()
        {
            // Counted apart from the sum below: in a solo game it counts the player when lives
            // remain, while the sum below includes the player whatever the lives.
            int playerCount = 0;
            Vector2 playerCenter = Vector2.Zero;
            foreach(Player player in levels[currentLevel].Players)
            {
                if(player.Hitpoints > 0 || (players.Count == 1 && players[0].Lives > 0))
                    playerCount++;
            }
            for(int i = 0; i < levels[currentLevel].Players.Count; i++)
            {
                if(levels[currentLevel].Players[i].Hitpoints > 0 || players.Count == 1)
                    playerCenter += levels[currentLevel].Players[i].Position;
            }
            // Turns the sum of positions into their mean.
            playerCenter /= playerCount;

            // Puts the players' centre at the safe-area centre. With a safe area at X 96 and width
            // 1728, the centre is 960, so a player at x 500 gives offset.X 460.
            offset = -playerCenter + new Vector2((titleSafeArea.Width / 2f) + titleSafeArea.X, (titleSafeArea.Height / 2f) + titleSafeArea.Y);

            // Left clamp: an offset above the safe-area left edge would show space before the map.
            // Here 460 is reset to 96, lining the map's left edge up with the safe area.
            if(-offset.X <= -titleSafeArea.X)
                offset.X = titleSafeArea.X;
            else if(-offset.X + titleSafeArea.X + titleSafeArea.Width >= Level.TILE_SIZE * levels[currentLevel].GridSize.X)
                offset.X = -(Level.TILE_SIZE * levels[currentLevel].GridSize.X) + titleSafeArea.X + titleSafeArea.Width;

            // The same clamping is applied vertically, using the safe area's Y and Height and the
            // level's GridSize.Y.
            if(-offset.Y <= -titleSafeArea.Y)
                offset.Y = titleSafeArea.Y;
            else if(-offset.Y + titleSafeArea.Y + titleSafeArea.Height >= Level.TILE_SIZE * levels[currentLevel].GridSize.Y)
                offset.Y = -(Level.TILE_SIZE * levels[currentLevel].GridSize.Y) + titleSafeArea.Y + titleSafeArea.Height;
        }

        /// <summary>
        /// For each of the four HUD slots, finds the player whose pad index matches and copies that
        /// player's hitpoint ratio, gold and diamonds into the slot's widgets. A player at 45 of 60
        /// hitpoints gets a bar value of 0.75.
        /// </summary>
        private void UpdateGameInterface()
        {
            for(int i = 0; i < 4; i++)
            {
                for(int j = 0; j < players.Count; j++)
                {
                    if(players[j].PlayerIndex == interfaceGamePadIndex[i])
                    {
                        wizardHP[i].Value = (float)players[j].Hitpoints / players[j].MaxHitpoints;
                        wizardGoldCoinsText[i].Text = players[j].Gold.ToString();
                        wizardDiamondsText[i].Text = players[j].Diamonds.ToString();
                    }
                }
            }

            // Shows the 1-based number: index 0 reads "Level 1".
            levelText.Text = @"Level " + (currentLevel + 1);
        }

        /// <summary>
        /// Advances the save sequence by one step per call: pick a device, open the container,
        /// delete the old file, write the new one and dispose the container. Any exception disposes
        /// an open container and drops back to NotSaving, which abandons the save.
        /// </summary>
        private void UpdateSaving()
        {
            try
            {
                switch(savingState)
                {
                    case SavingState.ReadyToSelectStorageDevice:
                        // The device selector is shown only while the Guide is closed; otherwise
                        // the state waits and this check runs again next frame.
                        if(!Guide.IsVisible)
                        {
                            // The selector is shown to the player currently controlling the menus.
                            switch(screenManager.playerIndex)
                            {
                                case 0:
                                    asyncResult = StorageDevice.BeginShowSelector(PlayerIndex.One, null, null);
                                    break;
                                case 1:
                                    asyncResult = StorageDevice.BeginShowSelector(PlayerIndex.Two, null, null);
                                    break;
                                case 2:
                                    asyncResult = StorageDevice.BeginShowSelector(PlayerIndex.Three, null, null);
                                    break;
                                case 3:
                                    asyncResult = StorageDevice.BeginShowSelector(PlayerIndex.Four, null, null);
                                    break;
                            }

                            savingState = SavingState.SelectingStorageDevice;
                        }
                        break;
                    case SavingState.SelectingStorageDevice:
                        // Polled every frame rather than blocking, so the game keeps running while
                        // the selector is open.
                        if(asyncResult.IsCompleted)
                        {
                            // A cancelled selection yields null, which the next state turns into
                            // another selector prompt.
                            storageDevice = StorageDevice.EndShowSelector(asyncResult);
                            savingState = SavingState.ReadyToOpenStorageContainer;
                        }
                        break;
                    case SavingState.ReadyToOpenStorageContainer:
                        // A missing or removed device sends the machine back to device selection.
                        if(storageDevice == null || !storageDevice.IsConnected)
                        {
                            savingState = SavingState.ReadyToSelectStorageDevice;
                        }
                        else
                        {
                            // Both machines open the same named container, so a load reads what a
                            // save wrote.
                            asyncResult = storageDevice.BeginOpenContainer("Game1StorageContainer", null, null);
                            savingState = SavingState.OpeningStorageContainer;
                        }
                        break;
                    case SavingState.OpeningStorageContainer:
                        if(asyncResult.IsCompleted)
                        {
                            storageContainer = storageDevice.EndOpenContainer(asyncResult);
                            savingState = SavingState.ReadyToSave;
                        }
                        break;
                    // If no container was obtained, the machine goes back to opening one.
                    case SavingState.ReadyToSave:
                        if(storageContainer == null)
                        {
                            savingState = SavingState.ReadyToOpenStorageContainer;
                        }
                        else
                        {
                            try
                            {
                                // The old file is deleted before writing, so Save always creates a
                                // fresh file.
                                DeleteExisting();
                                Save();
                            }
                            catch(IOException)
                            {
                                // We can omit this exception as we don't mind the file not existing.
                            }
                            finally
                            {
                                // In XNA 4, writes to a storage container are committed when it is
                                // disposed. The finally block makes sure that happens and the
                                // machine returns to idle, even after an IOException.
                                storageContainer.Dispose();
                                storageContainer = null;
                                savingState = SavingState.NotSaving;
                            }
                        }
                        break;
                }
            }
            catch
            {
                // The outer handler releases any open container so that a later save or load can
                // open it again.
                if(storageContainer != null)
                {
                    storageContainer.Dispose();
                    storageContainer = null;
                }
                savingState = SavingState.NotSaving;
            }
        }

        /// <summary>
        /// Advances the load sequence one step per call, in the same order as UpdateSaving, ending
        /// with Load instead of delete and write. Any exception disposes an open container and
        /// resets to NotLoading.
        /// </summary>
        private void UpdateLoading()
        {
            try
            {
                switch(loadingState)
                {
                    case LoadingState.ReadyToSelectStorageDevice:
                        // As for saving, the selector waits until the Guide is closed.
                        if(!Guide.IsVisible)
                        {
                            switch(screenManager.playerIndex)
                            {
                                case 0:
                                    asyncResult = StorageDevice.BeginShowSelector(PlayerIndex.One, null, null);
                                    break;
                                case 1:
                                    asyncResult = StorageDevice.BeginShowSelector(PlayerIndex.Two, null, null);
                                    break;
                                case 2:
                                    asyncResult = StorageDevice.BeginShowSelector(PlayerIndex.Three, null, null);
                                    break;
                                case 3:
                                    asyncResult = StorageDevice.BeginShowSelector(PlayerIndex.Four, null, null);
                                    break;
                            }

                            loadingState = LoadingState.SelectingStorageDevice;
                        }
                        break;
                    case LoadingState.SelectingStorageDevice:
                        // Polled each frame until the user finishes choosing.
                        if(asyncResult.IsCompleted)
                        {
                            storageDevice = StorageDevice.EndShowSelector(asyncResult);
                            loadingState = LoadingState.ReadyToOpenStorageContainer;
                        }
                        break;
                    case LoadingState.ReadyToOpenStorageContainer:
                        // With no usable device, the machine asks for a device selection again.
                        if(storageDevice == null || !storageDevice.IsConnected)
                        {
                            loadingState = LoadingState.ReadyToSelectStorageDevice;
                        }
                        else
                        {
                            asyncResult = storageDevice.BeginOpenContainer("Game1StorageContainer", null, null);
                            loadingState = LoadingState.OpeningStorageContainer;
                        }
                        break;
                    case LoadingState.OpeningStorageContainer:
                        if(asyncResult.IsCompleted)
                        {
                            // From here the open container stays held until the ReadyToLoad step
                            // disposes it.
                            storageContainer = storageDevice.EndOpenContainer(asyncResult);
                            loadingState = LoadingState.ReadyToLoad;
                        }
                        break;
                    case LoadingState.ReadyToLoad:
                           if(storageContainer == null)
                        {
                            savingState = SavingState.ReadyToOpenStorageContainer;
                        }
                        else
                        {
                            try
                            {
                                // The file is read only after the container has opened.
                                Load();
                            }
                            catch(IOException)
                            {
                                // We can omit this exception as we don't mind the file not existing.
                            }
                            finally
                            {
                                // Disposing the container frees it for a later save, which cannot
                                // start until loadingState is back at NotLoading.
                                storageContainer.Dispose();
                                storageContainer = null;
                                loadingState = LoadingState.NotLoading;
                            }
                        }
                        break;
                }
            }
            catch
            {
                if(storageContainer != null)
                {
                    storageContainer.Dispose();
                    storageContainer = null;
                }
                loadingState = LoadingState.NotLoading;
            }
        }

        /// <summary>
        /// Removes the save file if present, so the CreateFile in Save starts from nothing.
        /// </summary>
        void DeleteExisting()
        {
            if(storageContainer.FileExists(filename))
            {
                storageContainer.DeleteFile(filename);
            }
        }
        /// <summary>
        /// The save file holds a single line, "true".
        /// </summary>
        void Save()
        {
            using(Stream stream = storageContainer.CreateFile(filename))
            {
                streamWriter = new StreamWriter(stream);

                streamWriter.WriteLine("true");

                // Close flushes the writer's buffered line into the container stream before the
                // using block disposes it.
                streamWriter.Close();
            }
        }
        /// <summary>
        /// Reads the first line of the save file and, if it is "true", sets the main menu's second
        /// interactive text to white.
        /// </summary>
        void Load()
        {
            // OpenOrCreate means a missing save file is created empty instead of throwing. Its
            // first ReadLine is then null, so nothing changes.
            using(Stream stream = storageContainer.OpenFile(filename, FileMode.OpenOrCreate))
            {
                streamReader = new StreamReader(stream);

                if(streamReader.ReadLine() == "true")
                {
                    // Both OldTint and Tint are set, so the white colour stays when the menu
                    // restores the tint after a highlight.
                    screenManager.screens[(int)Screens.MainMenu].InteractiveTexts[1].OldTint = Color.White;
                    screenManager.screens[(int)Screens.MainMenu].InteractiveTexts[1].Tint = Color.White;
                }

                streamReader.Close();
            }
        }
    }
}
