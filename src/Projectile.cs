/*
 * A reusable spell projectile whose speed and draw origin are read from a per-name text file, and
 * whose texture and behaviour are chosen by its name string. Shoot places and activates it. Each
 * Update then steps it along its rotation, and a moving type is deactivated on the first wall,
 * enemy or player it touches, with damage applied and impact effects played through Game1.
 * FireBlast instead fades out over a fixed number of updates. Draw renders only while the
 * projectile is active, so a deactivated projectile can be shot again without being constructed
 * anew.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;

namespace Angry_Wizards
{
    class Projectile
    {
        Vector2 position, origin;
        Texture2D texture;
        float rotation, speed;
        Level level;
        /// <summary>
        /// Only active projectiles move, collide or draw; Shoot sets the flag, and any hit or the
        /// end of the FireBlast fade clears it.
        /// </summary>
        bool active;
        string name;
        Color tint;
        /// <summary>
        /// Alpha used when drawing; FireBlast starts at 225 and loses 7 per update, while other
        /// types keep 255.
        /// </summary>
        byte opacity;
        /// <summary>
        /// Starts at -1 until Damage is assigned; for FrostBlast against CPUs the value is passed
        /// to Freeze instead of being subtracted.
        /// </summary>
        int damage;

        public Level Level
        {
            get { return level; }
            set { level = value; }
        }

        public int Damage
        {
            get { return damage; }
            set { damage = value; }
        }

        /// <summary>
        /// Reads three lines from Content/Spells/Projectiles/&lt;name&gt;.txt: speed, then origin
        /// X, then origin Y; the StreamReader constructor throws if the file cannot be opened.
        /// </summary>
        public Projectile(string name)
        {
            StreamReader r = new StreamReader("Content/Spells/Projectiles/" + name + ".txt");

            // A line that is missing or does not parse leaves its value at 0, because TryParse
            // writes 0 on failure.
            Single.TryParse(r.ReadLine(), out speed);
            origin = Vector2.Zero;
            Single.TryParse(r.ReadLine(), out origin.X);
            Single.TryParse(r.ReadLine(), out origin.Y);

            r.Close();

            rotation = 0;
            this.name = name;
            tint = Color.White;
            opacity = 255;
            damage = -1;

            // A name outside this list keeps a null texture, and Update and Draw then do nothing
            // for it beyond movement.
            switch (name)
            {
                case "Fireball":
                    texture = Game1.fireball;
                    break;
                case "Fireball_Small":
                    texture = Game1.fireball_small;
                    break;
                case "FireBlast":
                    texture = Game1.fireBlast;
                    opacity = 225;
                    break;
                case "IceBolt":
                    texture = Game1.iceBolt;
                    break;
                case "IceBolt_Small":
                    texture = Game1.iceBolt_small;
                    break;
                case "FrostBlast":
                    texture = Game1.frostBlast;
                    break;
                case "GreenBall":
                    texture = Game1.greenBall;
                    break;
                case "GreenBlast":
                    texture = Game1.greenBlast;
                    break;
                case "FireballImp":
                    texture = Game1.fireball_imp;
                    break;
                case "IceballImp":
                    texture = Game1.iceball_imp;
                    break;
            }
        }

        /// <summary>
        /// Every active projectile moves first, FireBlast included; the name then decides between
        /// collision checks and the FireBlast fade.
        /// </summary>
        public void Update()
        {
            if (active)
            {
                // Rotation is in radians: 0 steps speed pixels along +X and π/2 along +Y; speed 10
                // at rotation π/4 moves about 7.07 on each axis.
                position += (new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation)) * speed);

                // These nine names are the colliding projectiles; FireBlast takes the fade branch
                // below, and any other name only moves.
                if (name == "Fireball_Small" || name == "Fireball" || name == "IceBolt" || name == "IceBolt_Small" || name == "FrostBlast" || name == "GreenBall" || name == "GreenBlast" || name == "FireballImp" || name == "IceballImp")
                {
                    // Only the 3 by 3 block of tiles around the projectile's current tile is
                    // tested, and indices outside the grid are skipped; at tile (0, 5), columns -1
                    // to 1 are tried and -1 is dropped.
                    for (int x = -1 + Level.GetCoordinates(position).X; x < 2 + Level.GetCoordinates(position).X; x++)
                    {
                        for (int y = -1 + Level.GetCoordinates(position).Y; y < 2 + Level.GetCoordinates(position).Y; y++)
                        {
                            if (x >= 0 && y >= 0 && x < level.GridSize.X && y < level.GridSize.Y)
                            {
                                // The test uses strict comparisons, so a point lying exactly on a
                                // wall edge does not count as a hit.
                                if (position.X > level.Walls[x, y].Left &&
                                    position.X < level.Walls[x, y].Right &&
                                    position.Y > level.Walls[x, y].Top &&
                                    position.Y < level.Walls[x, y].Bottom)
                                {
                                    // The loops keep running after a hit, so a projectile inside
                                    // two wall rectangles at once plays one impact effect per
                                    // wall; the target checks below require active and are
                                    // skipped.
                                    active = false;

                                    switch (name)
                                    {
                                        case "FireballImp":
                                        case "Fireball_Small":
                                            Game1.PlayEffect(EffectType.Fire, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1f, Color.White);
                                            break;
                                        case "Fireball":
                                            Game1.PlayEffect(EffectType.Fire, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1.5f, Color.White);
                                            break;
                                        case "IceBolt":
                                            Game1.PlayEffect(EffectType.Ice, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1.5f, Color.White);
                                            break;
                                        case "IceballImp":
                                        case "IceBolt_Small":
                                            Game1.PlayEffect(EffectType.Ice, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1f, Color.White);
                                            break;
                                        case "FrostBlast":
                                            Game1.PlayEffect(EffectType.Ice, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 2f, Color.White);
                                            break;

                                        case "GreenBall":
                                            Game1.PlayEffect(EffectType.Green, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1f, Color.White);
                                            break;
                                        case "GreenBlast":
                                            Game1.PlayEffect(EffectType.Green, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1.5f, Color.White);
                                            break;
                                    }
                                }
                            }
                        }
                    }

                    // Every colliding type except GreenBall and GreenBlast is checked against the
                    // CPUs and the boss; the two green types go to the else branch and hit
                    // players.
                    if (name == "Fireball_Small" || name == "Fireball" || name == "IceBolt" || name == "IceBolt_Small" || name == "FrostBlast" || name == "FireballImp" || name == "IceballImp")
                    {
                        foreach (CPU c in level.CPUS)
                        {
                            // The hit radius is a quarter of the target's frame width with integer
                            // division, so a width of 63 gives 15; requiring active means one
                            // projectile hits at most one target.
                            if (Game1.GetDistance(position, c.Position) <= c.FrameSize.X / 4 && c.Hitpoints > 0 && active)
                            {
                                // A target whose EnemyIndex is -1 is given the highest index of a
                                // living player; with players 0 and 1 both alive it gets 1, and if
                                // no player is alive it stays -1.
                                if (c.EnemyIndex == -1)
                                {
                                    for (int i = 0; i < level.Players.Count; i++)
                                    {
                                        if (level.Players[i].Hitpoints > 0)
                                            c.EnemyIndex = i;
                                    }
                                }

                                active = false;

                                switch (name)
                                {
                                    case "FireballImp":
                                    case "Fireball_Small":
                                        // Hits on targets pass an extra 0.999 argument that the
                                        // wall impacts above do not.
                                        Game1.PlayEffect(EffectType.Fire, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1f, Color.White, 0.999f);
                                        c.Hitpoints -= damage;
                                        break;
                                    case "Fireball":
                                        Game1.PlayEffect(EffectType.Fire, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1.5f, Color.White, 0.999f);
                                        c.Hitpoints -= damage;
                                        break;
                                    case "IceBolt":
                                        Game1.PlayEffect(EffectType.Ice, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1.5f, Color.White, 0.999f);
                                        c.Hitpoints -= damage;
                                        break;
                                    case "IceballImp":
                                    case "IceBolt_Small":
                                        Game1.PlayEffect(EffectType.Ice, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1f, Color.White, 0.999f);
                                        c.Hitpoints -= damage;
                                        break;
                                    case "FrostBlast":
                                        Game1.PlayEffect(EffectType.Ice, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 2f, Color.White, 0.999f);
                                        // FrostBlast takes no hitpoints from a CPU; its damage
                                        // value goes to Freeze instead.
                                        c.Freeze(damage);
                                        break;
                                }

                                // The death effect plays when the hit leaves the CPU at 0 or fewer
                                // hitpoints.
                                if (!(c.Hitpoints > 0))
                                    Game1.PlayEffect(EffectType.Death, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 0.8f, Color.White);
                            }
                        }

                        // The boss is checked after the CPUs, and the active test stops a
                        // projectile that already hit a CPU from also hitting the boss.
                        if (level.Boss != null)
                        {
                            if (Game1.GetDistance(position, level.Boss.Position) <= level.Boss.FrameSize.X / 4 && level.Boss.Hitpoints > 0 && active)
                            {
                                if (level.Boss.EnemyIndex == -1)
                                {
                                    for (int i = 0; i < level.Players.Count; i++)
                                    {
                                        if (level.Players[i].Hitpoints > 0)
                                            level.Boss.EnemyIndex = i;
                                    }
                                }

                                // Unlike CPUs, the boss loses hitpoints for every type here,
                                // FrostBlast included, and its death effect plays before the
                                // impact effect.
                                level.Boss.Hitpoints -= damage;

                                if (!(level.Boss.Hitpoints > 0))
                                    Game1.PlayEffect(EffectType.Death, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1f, Color.White);

                                active = false;

                                switch (name)
                                {
                                    case "FireballImp":
                                    case "Fireball_Small":
                                        Game1.PlayEffect(EffectType.Fire, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1f, Color.White, 0.999f);
                                        break;
                                    case "Fireball":
                                        Game1.PlayEffect(EffectType.Fire, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1.5f, Color.White, 0.999f);
                                        break;
                                    case "IceBolt":
                                        Game1.PlayEffect(EffectType.Ice, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1.5f, Color.White, 0.999f);
                                        break;
                                    case "IceballImp":
                                    case "IceBolt_Small":
                                        Game1.PlayEffect(EffectType.Ice, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1f, Color.White, 0.999f);
                                        break;
                                    case "FrostBlast":
                                        Game1.PlayEffect(EffectType.Ice, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 2f, Color.White, 0.999f);
                                        break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Only GreenBall and GreenBlast reach this branch; they hit players within
                        // a third of the player's frame width, a larger radius than the quarter
                        // used for CPUs and the boss.
                        foreach (Player c in level.Players)
                        {
                            if (Game1.GetDistance(position, c.Position) <= c.FrameSize.X / 3 && c.Hitpoints > 0 && active)
                            {
                                c.Hitpoints -= damage;

                                if (!(c.Hitpoints > 0))
                                {
                                    Game1.PlayEffect(EffectType.Death, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 0.8f, Color.White);
                                    // A killing hit costs the player one life and sets Game1's
                                    // shared respawn countdown to 200.
                                    c.Lives--;
                                    Game1.respawnTimeLeft = 200;
                                }

                                active = false;

                                switch (name)
                                {
                                    case "FireballImp":
                                    case "Fireball_Small":
                                        Game1.PlayEffect(EffectType.Fire, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1f, Color.White, 0.999f);
                                        break;
                                    case "Fireball":
                                        Game1.PlayEffect(EffectType.Fire, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1.5f, Color.White, 0.999f);
                                        break;
                                    case "IceBolt":
                                        Game1.PlayEffect(EffectType.Ice, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1.5f, Color.White, 0.999f);
                                        break;
                                    case "IceballImp":
                                    case "IceBolt_Small":
                                        Game1.PlayEffect(EffectType.Ice, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1f, Color.White, 0.999f);
                                        break;
                                    case "FrostBlast":
                                        Game1.PlayEffect(EffectType.Ice, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 2f, Color.White, 0.999f);
                                        break;

                                    case "GreenBall":
                                        // Green impacts on players are played without the 0.999
                                        // argument given to the other impact effects in this
                                        // switch.
                                        Game1.PlayEffect(EffectType.Green, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1f, Color.White);
                                        break;
                                    case "GreenBlast":
                                        Game1.PlayEffect(EffectType.Green, position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1.5f, Color.White);
                                        break;
                                }
                            }
                        }
                    }
                }
                else if (name == "FireBlast")
                {
                    // Each update darkens the tint and lowers opacity by 7. Starting from white
                    // and 225, R reaches 73 after 26 updates (255 - 26 * 7 = 73), when opacity is
                    // 43, and the projectile then deactivates.
                    tint.R -= 7;
                    tint.G -= 7;
                    tint.B -= 7;
                    opacity -= 7;

                    // The exact equality holds only because R starts at 255 and falls by 7, and
                    // the fade always begins from white.
                    if (tint.R == 73)
                    {
                        active = false;
                        // Resetting to white and 225 restores the starting state, so the same
                        // object can fade again on its next shot.
                        tint = Color.White;
                        opacity = 225;
                    }
                }
            }
        }

        /// <summary>
        /// Colliding types use a depth equal to their Y position divided by the level height in
        /// pixels, so they sort among characters by height. FireBlast is drawn with its fading tint
        /// at a fixed depth of 0.99. Any other name draws nothing.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (active)
            {
                if (name == "Fireball_Small" || name == "Fireball" || name == "IceBolt" || name == "IceBolt_Small" || name == "FrostBlast" || name == "GreenBall" || name == "GreenBlast" || name == "FireballImp" || name == "IceballImp")
                    spriteBatch.Draw(texture, position + Game1.offset, null, new Color(255, 255, 255, (int)opacity), rotation, origin, 1, SpriteEffects.None, (position.Y / (Level.TILE_SIZE * level.GridSize.Y)));
                else if (name == "FireBlast")
                    spriteBatch.Draw(texture, position + Game1.offset, null, new Color(tint.R, tint.G, tint.B, (int)opacity), rotation, origin, 1, SpriteEffects.None, 0.99f);
            }
        }

        /// <summary>
        /// Activates the projectile at the given position, heading along rotation in radians; tint,
        /// opacity and damage keep whatever values the previous flight left.
        /// </summary>
        public void Shoot(Vector2 position, float rotation)
        {
            this.rotation = rotation;
            active = true;
            this.position = position;
        }
    }
}
