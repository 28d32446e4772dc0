/*
 * Builds a gamepad-controlled wizard from a stats text file and runs it each frame. The
 * constructor reads the file in a fixed line order: hitpoint level, speed, frame size, iterations
 * per frame, then counted spell and imp lists, each entry followed by a level line. It then takes
 * animation, shield and glow textures from static Game1 fields, chosen by wizard name and player
 * index. Update always ticks spells; while the player is alive it also runs imps, input, wall
 * collisions, the ice shield countdown, and token and key pickups, then hands over to the base
 * Update. Draw layers spells, imps, shield and glow under the base sprite.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Collections.Generic;
using System.IO;



namespace Angry_Wizards
{
    /// <summary>
    /// A Character driven by one gamepad, with its own spells, imp companions and collected gold
    /// and diamonds.
    /// </summary>
    class Player : Character
    {
        /// <summary>
        /// Pickup radius, in the same units as position, measured between the point 50 below the
        /// player's position and a pickup's position shifted by (125, 125).
        /// </summary>
        const float DETECT_DISTANCE = 80f;

        int playerIndex;
        Texture2D iceShieldTexture;
        /// <summary>
        /// Counted down once per Update while iceShield is on, and reloaded from the IceShield
        /// spell's Damage entry at its current level.
        /// </summary>
        int iceShieldTimeLeft;
        int gold;
        int diamonds;
        string name;
        List<CPU> imps;
        /// <summary>
        /// Set to 5 by the constructor and only changed from outside through the Lives property.
        /// </summary>
        int lives;
        int impsLevel;
        /// <summary>
        /// Chosen by player index in the constructor and drawn only when the level has more than
        /// one player.
        /// </summary>
        Texture2D playerGlow;

        public int PlayerIndex
        {
            get { return playerIndex; }
        }

        public override Point GridPosition
        {
            get
            {
                return base.GridPosition;
            }
            set
            {
                base.GridPosition = value;
                // Shifts each player a quarter tile off the tile centre in its own direction, so
                // players on the same tile don't overlap. Index 0 gives (1, 0), to the right.
                // Index 1 gives (0, -1), upward, because screen Y grows downward. Index 2 goes
                // left and index 3 goes down.
                position += new Vector2((float)Math.Cos((MathHelper.PiOver2) * playerIndex), (float)-Math.Sin(MathHelper.PiOver2 * playerIndex)) * Level.TILE_SIZE / 4; //4 chosen as quarter of the tile size.
            }
        }

        public string Name
        {
            get { return name; }
        }

        public List<CPU> Imps
        {
            get { return imps; }
            set { imps = value;  }
        }

        public int Lives
        {
            get { return lives; }
            set { lives = value; }
        }

        public int Gold
        {
            get { return gold; }
            set { gold = value; }
        }

        public int Diamonds
        {
            get { return diamonds; }
            set { diamonds = value; }
        }

        public int ImpsLevel
        {
            get{return impsLevel;}
            set
            {
                impsLevel = value;
                // imps must already hold a list, which is why the constructor creates it before
                // its first ImpsLevel assignment. The single level is pushed to every imp, so all
                // imps always share one level.
                foreach (CPU imp in imps)
                    imp.ImpLevel = value;
                
            }
        }

        /// <summary>
        /// Maps levels 1 to 10 onto maxHitpoints = 200 + 40 × (level − 1); for example, level 4
        /// gives 320. The getter returns -1 for any maxHitpoints outside that table. The setter
        /// leaves maxHitpoints unchanged for levels outside 1 to 10.
        /// </summary>
        public int HitpointsLevel
        {
            get
            {
                switch (maxHitpoints)
                {
                    case 200:
                        return 1;
                    case 240:
                        return 2;
                    case 280:
                        return 3;
                    case 320:
                        return 4;
                    case 360:
                        return 5;
                    case 400:
                        return 6;
                    case 440:
                        return 7;
                    case 480:
                        return 8;
                    case 520:
                        return 9;
                    case 560:
                        return 10;
                    default:
                        return -1;
                }
            }
            set
            {
                switch (value)
                {
                    case 1:
                        maxHitpoints = 200;
                        break;
                    case 2:
                        maxHitpoints = 240;
                        break;
                    case 3:
                        maxHitpoints = 280;
                        break;
                    case 4:
                        maxHitpoints = 320;
                        break;
                    case 5:
                        maxHitpoints = 360;
                        break;
                    case 6:
                        maxHitpoints = 400;
                        break;
                    case 7:
                        maxHitpoints = 440;
                        break;
                    case 8:
                        maxHitpoints = 480;
                        break;
                    case 9:
                        maxHitpoints = 520;
                        break;
                    case 10:
                        maxHitpoints = 560;
                        break;
                }
            }
        }

        public List<Spell> Spells
        {
            get { return spells; }
        }

        public Player(string name, int playerIndex)
        {
            int numberOfSpells=0, numberOfImps=0;
            // The file is opened from the wizard's name before that name is changed further down,
            // so each name, including the Uber ones, has its own stats file.
            StreamReader stats = new StreamReader("Content/Characters/Players/" + name + ".txt");
            spells = new List<Spell>();

            // int.Parse throws on a missing or non-numeric first line. The TryParse lines below
            // store 0 instead when a line can't be read.
            HitpointsLevel = int.Parse(stats.ReadLine());

            float.TryParse(stats.ReadLine(), out speed);
            int.TryParse(stats.ReadLine(), out frameSize.X);
            int.TryParse(stats.ReadLine(), out frameSize.Y);
            int.TryParse(stats.ReadLine(), out iterationsPerFrame);

            int.TryParse(stats.ReadLine(), out numberOfSpells);
            // Each spell name line is followed by a line holding that spell's level.
            for (int i = 0; i < numberOfSpells; i++)
            {
                string spell = stats.ReadLine();
                switch (spell)
                {
                    case "Fireball":
                        spells.Add(new Spell(SpellType.Fireball, this));
                        break;
                    case "FlameExplosion":
                        spells.Add(new Spell(SpellType.FlameExplosion, this));
                        break;
                    case "BlastWave":
                        spells.Add(new Spell(SpellType.BlastWave, this));
                        break;
                    case "FireBlast":
                        spells.Add(new Spell(SpellType.FireBlast, this));
                        break;
                    case "IceBolt":
                        spells.Add(new Spell(SpellType.IceBolt, this));
                        break;
                    case "IceShield":
                        spells.Add(new Spell(SpellType.IceShield, this));
                        break;
                    case "FrostBlast":
                        spells.Add(new Spell(SpellType.FrostBlast, this));
                        break;
                    case "IceStorm":
                        spells.Add(new Spell(SpellType.IceStorm, this));
                        break;
                }
                // Sets the level of the most recently added spell, so it relies on the name above
                // having matched one of the cases.
                spells[spells.Count - 1].CurrentLevel = int.Parse(stats.ReadLine());
            }

            int.TryParse(stats.ReadLine(), out numberOfImps);
            imps = new List<CPU>();
            // Gives the imp level a default of 1 when the file lists no imps.
            ImpsLevel = 1;
            if (numberOfImps > 0)
            {
                for (int i = 0; i < numberOfImps; i++)
                {
                    string imp = stats.ReadLine();
                    switch (imp)
                    {
                        case "FireImp":
                            // Spreads the imps evenly on a circle one tile in radius around the
                            // player. With 4 imps, i = 0 to 3 sit at 0°, 90°, 180° and 270°.
                            imps.Add(new CPU(CPUType.FireImp, new Vector2((float)Math.Cos(MathHelper.ToRadians(i * (360f / numberOfImps))), (float)Math.Sin(MathHelper.ToRadians(i * (360f / numberOfImps)))) * Level.TILE_SIZE + this.position, level));
                            imps[imps.Count - 1].Player = this;
                            // Every imp entry is followed by a level line. Because the ImpsLevel
                            // setter applies to all imps, the last level read ends up on every
                            // imp.
                            ImpsLevel = int.Parse(stats.ReadLine());
                            break;
                        case "IceImp":
                            imps.Add(new CPU(CPUType.IceImp, new Vector2((float)Math.Cos(MathHelper.ToRadians(i * (360f / numberOfImps))), (float)Math.Sin(MathHelper.ToRadians(i * (360f / numberOfImps)))) * Level.TILE_SIZE + this.position, level));
                            imps[imps.Count - 1].Player = this;
                            ImpsLevel = int.Parse(stats.ReadLine());
                            break;
                    }
                }
                stats.Close();
            }
            else
                stats.Close();

            // Uber wizards load their own stats but reuse the base wizard's name. The textures,
            // the diamond checks in Update and the imp type in SpawnImp are all chosen by that
            // stored name.
            if (name == "UberFireWizard")
                name = "FireWizard";
            else if (name == "UberIceWizard")
                name = "IceWizard";

            switch (name)
            {
                case "FireWizard":
                    this.idle_Left = Game1.fireWizard_Idle_Left;
                    this.idle_Right = Game1.fireWizard_Idle_Right;
                    this.attack_Left = Game1.fireWizard_Shoot_Left;
                    this.attack_Right = Game1.fireWizard_Shoot_Right;
                    this.walk_Left = Game1.fireWizard_Walk_Left;
                    this.walk_Right = Game1.fireWizard_Walk_Right;
                    break;
                case "IceWizard":
                    this.idle_Left = Game1.iceWizard_Idle_Left;
                    this.idle_Right = Game1.iceWizard_Idle_Right;
                    this.attack_Left = Game1.iceWizard_Shoot_Left;
                    this.attack_Right = Game1.iceWizard_Shoot_Right;
                    this.walk_Left = Game1.iceWizard_Walk_Left;
                    this.walk_Right = Game1.iceWizard_Walk_Right;
                    this.iceShieldTexture = Game1.iceShield;
                    break;
            }

            // Indices 0 to 3 each get a coloured glow; any other index leaves playerGlow unset.
            switch (playerIndex)
            {
                case 0:
                    this.playerGlow = Game1.playerGlowBlue;
                    break;
                case 1:
                    this.playerGlow = Game1.playerGlowRed;
                    break;
                case 2:
                    this.playerGlow = Game1.playerGlowGreen;
                    break;
                case 3:
                    this.playerGlow = Game1.playerGlowPurple;
                    break;
            }

            this.mode = Mode.idle;
            this.playerIndex = playerIndex;
            this.iceShield = false;
            this.name = name;
            // Starts at full health; maxHitpoints was set by HitpointsLevel from the first stats
            // line.
            this.hitpoints = maxHitpoints;
            lives = 5;
        }

        /// <summary>
        /// Spells are updated even when hitpoints are 0 or below. Imps, input, collisions, pickups
        /// and the base Update only run while hitpoints are above 0.
        /// </summary>
        public void Update(GamePadState gamePadState, GamePadState previousGamePadState, Rectangle titleSafeArea)
        {
            foreach (Spell spell in spells)
                spell.Update();

            if (hitpoints > 0)
            {
                foreach (CPU imp in imps)
                    imp.Update();

                // HandleInput must run first, because ApplyCollisions uses the velocity it writes
                // to decide which wall sides count as blocking.
                HandleInput(gamePadState, previousGamePadState);
                ApplyCollisions();

                // When the countdown reaches 0 the shield drops, and the timer is refilled at once
                // with the IceShield duration for the spell's current level.
                if (iceShield)
                {
                    iceShieldTimeLeft--;
                    if (iceShieldTimeLeft == 0)
                    {
                        iceShield = false;
                        foreach (Spell spell in spells)
                            if (spell.SpellType == SpellType.IceShield)
                                iceShieldTimeLeft = spell.Damage[spell.CurrentLevel];
                    }
                }

                foreach (Token token in level.Tokens)
                {
                    // Only active tokens within DETECT_DISTANCE are picked up. A token in range is
                    // deactivated first, and each case decides whether it stays collected.
                    if (Game1.GetDistance(position + new Vector2(0,50), token.Position + new Vector2(125)) <= DETECT_DISTANCE && token.Active)
                    {
                        token.Active = false;
                        switch (token.TokenType)
                        {
                            case TokenType.Gold:
                                gold++;
                                break;
                            // A diamond of the other wizard's element is switched back on, so it
                            // stays in the level and no sound plays for it.
                            case TokenType.FireDiamond:
                                if (this.name == "FireWizard")
                                    diamonds++;
                                else
                                    token.Active = true;
                                break;
                            case TokenType.IceDiamond:
                                if (this.name == "IceWizard")
                                    diamonds++;
                                else
                                    token.Active = true;
                                break;
                        }
                        // The sound plays only when the token stayed inactive, that is, it was
                        // actually collected.
                        if(!token.Active)
                            Game1.soundBank.PlayCue("PickupSound");
                    }
                }

                if (level.Key != null)
                {
                    // Picking up the active key deactivates it and sets level.Open, using the same
                    // distance test as tokens.
                    if (Game1.GetDistance(position + new Vector2(0, 50), level.Key.Position + new Vector2(125)) <= DETECT_DISTANCE && level.Key.Active)
                    {
                        level.Key.Active = false;
                        level.Open = true;
                        Game1.soundBank.PlayCue("PickupSound");
                    }
                }

                // Runs after all of this player's own steps in the frame.
                base.Update(titleSafeArea);
            }
        }

        /// <summary>
        /// Spells are drawn even when the player is dead. Imps and the shield are drawn only while
        /// hitpoints are above 0.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (Spell spell in spells)
                spell.Draw(spriteBatch);

            if (hitpoints > 0)
            {
                foreach (CPU imp in imps)
                {
                    imp.Draw(spriteBatch);
                }
            }

            // The shield texture is centred on the player and drawn at layerDepth + 0.01, relative
            // to the character's own depth.
            if (iceShield && hitpoints > 0)
                spriteBatch.Draw(iceShieldTexture, position + Game1.offset, null, Color.White, 0f, new Vector2(iceShieldTexture.Width / 2, iceShieldTexture.Height / 2), 1, SpriteEffects.None, layerDepth + 0.01f);

            // The glow is drawn at layerDepth − 0.001, centred 0.35 frame heights below position.
            // For example, with frameSize.Y = 100, integer halving gives 50, and 50 × 0.7 puts it
            // 35 below.
            if (level.Players.Count > 1)
                spriteBatch.Draw(playerGlow, position + Game1.offset + new Vector2(0, frameSize.Y / 2 * 0.7f), null, Color.White, 0, new Vector2(playerGlow.Width / 2, playerGlow.Height / 2), 1, SpriteEffects.None, layerDepth - 0.001f);
            
            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Adds one imp of the wizard's element, using separate random angles for the X and Y
        /// offsets, so it lands within one tile of the player on each axis. The parameter named
        /// level is the imp level; this.level is the field holding the game level.
        /// </summary>
        public void SpawnImp(int level)
        {
            switch (name)
            {
                case "FireWizard":
                    imps.Add(new CPU(CPUType.FireImp, new Vector2((float)Math.Cos((float)Game1.random.NextDouble() * MathHelper.TwoPi), (float)Math.Sin((float)Game1.random.NextDouble() * MathHelper.TwoPi)) * Level.TILE_SIZE + this.position, this.level));
                    break;
                case "IceWizard":
                    imps.Add(new CPU(CPUType.IceImp, new Vector2((float)Math.Cos((float)Game1.random.NextDouble() * MathHelper.TwoPi), (float)Math.Sin((float)Game1.random.NextDouble() * MathHelper.TwoPi)) * Level.TILE_SIZE + this.position, this.level));
                    break;
            }
            // Links the newly added imp back to this player. ImpsLevel then applies the given
            // level to every imp, not only the new one.
            imps[imps.Count - 1].Player = this;
            ImpsLevel = level;
        }


        void HandleInput(GamePadState gamePadState, GamePadState previousGamePadState)
        {
            // Y is negated because pushing the stick up gives positive Y, while screen Y grows
            // downward.
            velocity = new Vector2(gamePadState.ThumbSticks.Left.X, -gamePadState.ThumbSticks.Left.Y);
            // A stick offset of 0.2 or less counts as idle, but only when no attack animation is
            // running. An attack mode is kept until something else changes it.
            if (velocity.Length() <= 0.2f && mode != Mode.attack && mode != Mode.walkAttack)
            {
                mode = Mode.idle;
                side = true;
            }
            else
            {
                if (mode != Mode.attack && mode != Mode.walkAttack)
                    mode = Mode.walk;
            }
            // Extra animation iterations grow with stick tilt; a half-tilted stick (length 0.5)
            // gives 4 and full tilt gives 9.
            iterationsExtra = (int)(velocity.Length() * 9);
            // Facing follows the horizontal stick direction, and a zero X counts as facing right.
            if (velocity.X >= 0)
                side = true;
            else
                side = false;

            // A spell fires only while the right trigger is past 0.1 and the current spell's
            // Iterations counter has reached its IterationsPerSpell.
            if (gamePadState.Triggers.Right > 0.1f && spells[currentSpell].Iterations >= spells[currentSpell].IterationsPerSpell)
            {
                // Casting IceShield restarts the shield timer, using the IceShield spell's Damage
                // value at its current level as the duration.
                if (spells[currentSpell].SpellType == SpellType.IceShield)
                {
                    foreach (Spell spell in spells)
                    {
                        if (spell.SpellType == SpellType.IceShield)
                            iceShieldTimeLeft = spell.Damage[spell.CurrentLevel];
                    }
                }
                // Aims at a point 20000 units away along the right stick. With the stick centred,
                // it aims horizontally in the facing direction instead.
                if (gamePadState.ThumbSticks.Right.Length() != 0)
                    spells[currentSpell].Cast(new Vector2(gamePadState.ThumbSticks.Right.X, -gamePadState.ThumbSticks.Right.Y) * 20000f + this.position);
                else
                {
                    if (side)
                        spells[currentSpell].Cast(new Vector2(20000, 0.0001f) + this.position);
                    else
                        spells[currentSpell].Cast(new Vector2(-20000, 0.0001f) + this.position);
                }

                // Switches to the attack variant of the current movement mode. Once attacking,
                // HandleInput itself never leaves that mode.
                if (mode == Mode.walk)
                    mode = Mode.walkAttack;
                else if (mode == Mode.idle)
                    mode = Mode.attack;
            }

            // Reacts only on the press, when the left trigger was fully released in the previous
            // state. It moves to the next spell, wrapping to 0 after the last, and keeps stepping
            // past spells whose Enabled is false.
            if (gamePadState.Triggers.Left > 0.1f && previousGamePadState.Triggers.Left == 0)
            {
                currentSpell++;
                if (currentSpell == spells.Count)
                    currentSpell = 0;
                while (!spells[currentSpell].Enabled)
                {
                    currentSpell++;
                    if (currentSpell == spells.Count)
                        currentSpell = 0;
                }
            }
        }

        /// <summary>
        /// Resolves overlaps between the player's lower collision box and solid walls in the 3×3
        /// tiles around GridPosition. Every test uses the box at the starting position, and all
        /// corrections go into newPosition, which is applied once at the end.
        /// </summary>
        void ApplyCollisions()
        {
            bool intersectsLeft = false, intersectsRight = false, intersectsBottom = false, intersectsTop = false;
            Vector2 newPosition = position;
            // The box is frame-wide and centred on position.X. It starts at position.Y and covers
            // the top 75% of the frame height below it.
            Rectangle playerCollisionRectangle = new Rectangle((int)position.X - frameSize.X / 2, (int)position.Y, frameSize.X, (int)(frameSize.Y * 0.75f));
            for (int x = -1 + GridPosition.X; x < 2 + GridPosition.X; x++)
                for (int y = -1 + GridPosition.Y; y < 2 + GridPosition.Y; y++)
                {
                    // Side flags are reset for every tile, so each wall is judged on its own.
                    intersectsLeft = false;
                    intersectsRight = false;
                    intersectsBottom = false;
                    intersectsTop = false;
                    // Skips tiles outside the grid and walls whose Width is -1, which are treated
                    // here as empty.
                    if (x >= 0 && y >= 0 && x < level.GridSize.X && y < level.GridSize.Y)
                        if (level.Walls[x, y].Width != -1)
                        {
                            // A side counts only when the box edge crosses that wall edge, the
                            // boxes overlap on the other axis, and the player is moving toward the
                            // wall. Left and right are checked with the X velocity, and top and
                            // bottom with the Y velocity.
                            if (playerCollisionRectangle.Left <= level.Walls[x, y].Right && playerCollisionRectangle.Right >= level.Walls[x, y].Right && ((playerCollisionRectangle.Bottom <= level.Walls[x, y].Bottom && playerCollisionRectangle.Bottom >= level.Walls[x, y].Top) || (playerCollisionRectangle.Top >= level.Walls[x, y].Top && playerCollisionRectangle.Top <= level.Walls[x, y].Bottom)) && velocity.X < 0)
                                intersectsLeft = true;
                            else if (playerCollisionRectangle.Right >= level.Walls[x, y].Left && playerCollisionRectangle.Left <= level.Walls[x, y].Left && ((playerCollisionRectangle.Bottom >= level.Walls[x, y].Top && playerCollisionRectangle.Bottom <= level.Walls[x, y].Bottom) || (playerCollisionRectangle.Top >= level.Walls[x, y].Top && playerCollisionRectangle.Top <= level.Walls[x, y].Bottom)) && velocity.X > 0)
                                intersectsRight = true;
                            if (playerCollisionRectangle.Top <= level.Walls[x, y].Bottom && playerCollisionRectangle.Bottom >= level.Walls[x, y].Bottom && ((playerCollisionRectangle.Right >= level.Walls[x, y].Left && playerCollisionRectangle.Right <= level.Walls[x, y].Right) || (playerCollisionRectangle.Left <= level.Walls[x, y].Right && playerCollisionRectangle.Left >= level.Walls[x, y].Left)) && velocity.Y < 0)
                                intersectsBottom = true;
                            else if (playerCollisionRectangle.Bottom >= level.Walls[x, y].Top && playerCollisionRectangle.Top <= level.Walls[x, y].Bottom && ((playerCollisionRectangle.Right >= level.Walls[x, y].Left && playerCollisionRectangle.Right <= level.Walls[x, y].Right) || (playerCollisionRectangle.Left <= level.Walls[x, y].Right && playerCollisionRectangle.Left >= level.Walls[x, y].Left)) && velocity.Y > 0)
                                intersectsTop = true;

                            // At a corner, the player is pushed out along the axis with the
                            // smaller overlap. For example, with wall right = 100 and box left =
                            // 95, the X overlap is 5. With wall bottom = 200 and box top = 180,
                            // the Y overlap is 20. Since 5 < 20, X is moved to 100 + frameSize.X /
                            // 2.
                            if (intersectsLeft && intersectsBottom)
                            {
                                if (level.Walls[x, y].Right - playerCollisionRectangle.Left < level.Walls[x, y].Bottom - playerCollisionRectangle.Top)
                                    newPosition.X = level.Walls[x, y].Right + frameSize.X / 2;
                                else
                                    newPosition.Y = level.Walls[x, y].Bottom;

                            }
                            else if (intersectsRight && intersectsBottom)
                            {
                                if (playerCollisionRectangle.Right - level.Walls[x, y].Left < level.Walls[x, y].Bottom - playerCollisionRectangle.Top)
                                    newPosition.X = level.Walls[x, y].Left - frameSize.X / 2;
                                else
                                    newPosition.Y = level.Walls[x, y].Bottom;
                            }
                            else if (intersectsLeft && intersectsTop)
                            {
                                if (level.Walls[x, y].Right - playerCollisionRectangle.Left < playerCollisionRectangle.Bottom - level.Walls[x, y].Top)
                                    newPosition.X = level.Walls[x, y].Right + frameSize.X / 2;
                                else
                                    newPosition.Y = level.Walls[x, y].Top - frameSize.Y + (frameSize.Y * 0.25f);
                            }
                            else if (intersectsRight && intersectsTop)
                            {
                                if (playerCollisionRectangle.Right - level.Walls[x, y].Left < playerCollisionRectangle.Bottom - level.Walls[x, y].Top)
                                    newPosition.X = level.Walls[x, y].Left - frameSize.X / 2;
                                else
                                    newPosition.Y = level.Walls[x, y].Top - frameSize.Y + (frameSize.Y * 0.25f);
                            }
                            else
                            {
                                // A single-side overlap is corrected only when it is smaller than
                                // twice the speed. An overlap at least that deep is left alone.
                                if (intersectsLeft)
                                {
                                    if (level.Walls[x, y].Right - playerCollisionRectangle.Left < speed * 2)
                                        newPosition.X = level.Walls[x, y].Right + frameSize.X / 2;
                                }
                                else if (intersectsBottom)
                                {
                                    if (level.Walls[x, y].Bottom - playerCollisionRectangle.Top < speed * 2)
                                        newPosition.Y = level.Walls[x, y].Bottom;
                                }
                                else if (intersectsRight)
                                {
                                    if (playerCollisionRectangle.Right - level.Walls[x, y].Left < speed * 2)
                                        newPosition.X = level.Walls[x, y].Left - frameSize.X / 2;
                                }
                                else if (intersectsTop)
                                {
                                    if (playerCollisionRectangle.Bottom - level.Walls[x, y].Top < speed * 2)
                                        newPosition.Y = level.Walls[x, y].Top - frameSize.Y + (frameSize.Y * 0.25f);
                                }
                            }
                        }
                }
            // When several tiles adjust the same axis, the last tile checked in the loop decides
            // the final value.
            position = newPosition;
        }
    }
}
