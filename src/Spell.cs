/*
 * Loads a spell's per-level damage and its cooldown from a text file, then builds a reusable pool
 * of projectiles whose size and asset depend on the spell type. Cast only stores a target and arms
 * the spell. Each frame's Update counts frames, and fires once the spell is armed and the cooldown
 * has elapsed. Firing either shoots pooled projectiles in turn or applies an instant effect to the
 * level's CPUs, its boss or the caster. Level must be assigned before an area or beam spell fires,
 * because those effects read its CPUs, Boss and Players.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Angry_Wizards
{
    class Spell
    {
        /// <summary>
        /// Damage levels run from 1 to MAX_LEVEL, and the damage array has MAX_LEVEL+1 slots so
        /// that levels index it directly; slot 0 is never read from the file.
        /// </summary>
        private const int MAX_LEVEL = 10;

        /// <summary>
        /// iterationsPerSpell is the number of Update calls required between shots, and iterations
        /// counts the calls since the last shot.
        /// </summary>
        private int iterationsPerSpell, iterations;

        /// <summary>
        /// Stays null for spell types the constructor has no case for (such as FlameExplosion and
        /// IceShield), which is why every use checks it.
        /// </summary>
        private List<Projectile> projectiles;

        private int currentLevel;

        private int[] damage;

        private SpellType spellType;

        private Level level;
        public Level Level
        {
            get { return level; }
            // The new level is also pushed to every pooled projectile, so projectiles act in the
            // same level as the spell.
            set { 
                level = value;
                if (projectiles != null)
                    foreach (Projectile p in projectiles)
                        p.Level = value;
            }
        }

        /// <summary>
        /// Set by Cast and cleared after a shot, so a cast made during the cooldown waits and fires
        /// as soon as the cooldown ends.
        /// </summary>
        private bool active;

        /// <summary>
        /// Index of the pool slot used for the most recent shot; it is advanced before each shot
        /// and wraps to 0 after the last slot.
        /// </summary>
        int nextProjectile;

        private Character character;

        private Vector2 destination;

        private bool enabled;

        public int Iterations
        {
            get { return iterations; }
        }

        public int IterationsPerSpell
        {
            get { return iterationsPerSpell; }
        }

        public int[] Damage
        {
            get { return damage; }
        }

        public int CurrentLevel
        {
            get { return currentLevel; }
            set
            {
                // Any positive value enables the spell and sets each projectile's damage to
                // damage[value], which needs value to be at most MAX_LEVEL. Zero or a negative
                // value resets the level to 0 and disables the spell.
                if (value > 0)
                {
                    currentLevel = value;
                    enabled = true;

                    if (projectiles != null)
                        foreach (Projectile p in projectiles)
                            p.Damage = damage[value];
                }
                else
                {
                    currentLevel = 0;
                    enabled = false;
                }
            }
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                // Turning the spell on always resets it to level 1. Turning it off leaves
                // currentLevel as it was.
                if (value == true)
                    CurrentLevel = 1;
            }
        }

        public SpellType SpellType
        {
            get { return spellType; }
        }

        public Spell(SpellType spellType, Character character)
        {
            // The file holds one number per line: MAX_LEVEL damage values for levels 1 to 10, then
            // the cooldown in frames. A line that is missing or will not parse leaves the matching
            // value at 0.
            StreamReader sr = new StreamReader("Content/Spells/" + spellType.ToString() + ".txt");

            damage = new int[MAX_LEVEL+1];

            for (int i = 1; i <= MAX_LEVEL; i++)
                Int32.TryParse(sr.ReadLine(), out damage[i]);

            Int32.TryParse(sr.ReadLine(), out iterationsPerSpell);

            sr.Close();

            // Starting the counter at the full cooldown lets the first cast fire on the next
            // Update.
            iterations = iterationsPerSpell;

            this.spellType = spellType;

            active = false;

            nextProjectile = 0;

            this.character = character;

            // Single-shot types get MAX_LEVEL projectiles, and the burst types BlastWave and
            // IceStorm get 30 small ones. The pool size limits how many shots can exist at once,
            // because each new shot reuses the oldest slot.
            switch (spellType)
            {
                case SpellType.Fireball:
                    projectiles = new List<Projectile>();

                    for (int i = 0; i < MAX_LEVEL; i++)
                        projectiles.Add(new Projectile(spellType.ToString()));
                    break;

                case SpellType.BlastWave:
                    projectiles = new List<Projectile>();

                    for (int i = 0; i < 30; i++)
                        projectiles.Add(new Projectile("Fireball_Small"));
                    break;


                case SpellType.FireBlast:
                    projectiles = new List<Projectile>();

                    projectiles.Add(new Projectile(spellType.ToString()));
                    break;

                case SpellType.IceBolt:
                    projectiles = new List<Projectile>();

                    for (int i = 0; i < MAX_LEVEL; i++)
                        projectiles.Add(new Projectile(spellType.ToString()));
                    break;

                case SpellType.FrostBlast:
                    projectiles = new List<Projectile>();

                    for (int i = 0; i < MAX_LEVEL; i++)
                        projectiles.Add(new Projectile(spellType.ToString()));
                    break;

                case SpellType.IceStorm:
                    projectiles = new List<Projectile>();

                    for (int i = 0; i < 30; i++)
                        projectiles.Add(new Projectile("IceBolt_Small"));
                    break;

                case SpellType.GreenBall:
                    projectiles = new List<Projectile>();

                    for (int i = 0; i < MAX_LEVEL; i++)
                        projectiles.Add(new Projectile(spellType.ToString()));
                    break;

                case SpellType.GreenBlast:
                    projectiles = new List<Projectile>();

                    for (int i = 0; i < MAX_LEVEL; i++)
                        projectiles.Add(new Projectile(spellType.ToString()));
                    break;

                case SpellType.FireballImp:
                    projectiles = new List<Projectile>();

                    for (int i = 0; i < MAX_LEVEL; i++)
                        projectiles.Add(new Projectile(spellType.ToString()));
                    break;

                case SpellType.IceballImp:
                    projectiles = new List<Projectile>();

                    for (int i = 0; i < MAX_LEVEL; i++)
                        projectiles.Add(new Projectile(spellType.ToString()));
                    break;
            }

            // This runs after the pool is built, so every projectile receives the level-1 damage.
            CurrentLevel = 1;
            enabled = true;
        }

        public void Update()
        {
            // The counter rises even while the spell is not armed, so the cooldown elapses between
            // casts. For example, with a cooldown of 20 and a cast made when iterations is 12, the
            // shot fires on the 8th Update that follows.
            iterations++;

            if (active && iterations >= iterationsPerSpell)
            {
                switch (spellType)
                {
                    case SpellType.Fireball:
                    case SpellType.IceBolt:
                    case SpellType.FrostBlast:
                    case SpellType.GreenBall:
                    case SpellType.GreenBlast:
                    case SpellType.FireballImp:
                    case SpellType.IceballImp:
                        // Advancing before the shot means the first shot uses slot 1, and slot 0
                        // is used only after the counter wraps.
                        if (nextProjectile < projectiles.Count - 1)
                            nextProjectile++;
                        else
                            nextProjectile = 0;


                        projectiles[nextProjectile].Shoot(character.Position, Game1.GetAngle(character.Position, destination));

                        // The new shot gets five Update calls at once, before the regular
                        // per-frame update at the end of this method.
                        for (int i = 0; i < 5; i++)
                            projectiles[nextProjectile].Update();

                        if (spellType == SpellType.Fireball || spellType == SpellType.FireballImp)
                            Game1.soundBank.PlayCue("FireballSound");
                        else if (spellType == SpellType.IceBolt || spellType == SpellType.IceballImp)
                            Game1.soundBank.PlayCue("IceBoltSound");
                        else if (spellType == SpellType.FrostBlast)
                            Game1.soundBank.PlayCue("FrostBlastSound");
                        else if (spellType == SpellType.GreenBlast || spellType == SpellType.GreenBall)
                            Game1.soundBank.PlayCue("GreenBlastSound");
                        break;

                    case SpellType.FlameExplosion:
                        // FlameExplosion uses no projectiles. It hits every living CPU within 400
                        // units of the caster at once, and only hits the boss within 300 units.
                        Game1.PlayEffect(EffectType.FlameExplosion, character.Position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1.0f, new Color(150, 150, 150, 125), -1);

                        foreach (CPU c in level.CPUS)
                        {
                            
                            if (Game1.GetDistance(character.Position, c.Position) <= 400 && c.Hitpoints > 0)
                            {
                                c.Hitpoints -= damage[currentLevel];
                                Game1.PlayEffect(EffectType.Fire, c.Position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1.5f, Color.White, -1);
                                // The death effect plays only on the hit that takes hitpoints to
                                // zero or below, because targets already at zero were skipped.
                                if (c.Hitpoints <= 0)
                                    Game1.PlayEffect(EffectType.Death, c.Position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 0.8f, Color.White, -1);
                            }
                        }

                        if(level.Boss != null)
                            if (Game1.GetDistance(character.Position, level.Boss.Position) <= 300 && level.Boss.Hitpoints > 0)
                            {
                                level.Boss.Hitpoints -= damage[currentLevel];
                                Game1.PlayEffect(EffectType.Fire, level.Boss.Position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1.5f, Color.White, -1);
                                if (level.Boss.Hitpoints <= 0)
                                    Game1.PlayEffect(EffectType.Death, level.Boss.Position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1.0f, Color.White, -1);
                            }
                        Game1.soundBank.PlayCue("FlameExplosionSound");
                        break;

                    case SpellType.BlastWave:

                        // Six shots spread around the aim angle at offsets of i*10-25 degrees,
                        // which gives -25, -15, -5, 5, 15 and 25 degrees. With a pool of 30, five
                        // waves fit before slots are reused.
                        for (int i = 0; i < 6; i++)
                        {
                            if (nextProjectile < projectiles.Count - 1)
                                nextProjectile++;
                            else
                                nextProjectile = 0;

                            projectiles[nextProjectile].Shoot(character.Position, Game1.GetAngle(character.Position, destination) + i * MathHelper.ToRadians(10) - MathHelper.ToRadians(25));

                            for (int j = 0; j < 5; j++)
                                projectiles[nextProjectile].Update();
                        }

                        Game1.soundBank.PlayCue("BlastWaveSound");
                        break;

                    case SpellType.FireBlast:
                        // The beam starts 20 units above the caster and 20 units to its left or
                        // right, depending on Side. The pooled projectile only shows the beam; the
                        // damage below is applied at once.
                        if (character.Side)
                            projectiles[0].Shoot(character.Position + new Vector2(-20, -20), Game1.GetAngle(character.Position + new Vector2(-20, -20), destination));
                        else
                            projectiles[0].Shoot(character.Position + new Vector2(20, -20), Game1.GetAngle(character.Position + new Vector2(20, -20), destination));
                 
                        foreach (CPU c in level.CPUS)
                        {
                            float angle, projectileAngle;
                            if(character.Side)
                                angle = Game1.GetAngle(character.Position + new Vector2(-20, -20), c.Position);
                            else
                                angle = Game1.GetAngle(character.Position + new Vector2(20, -20), c.Position);
                            
                            if(character.Side)
                                projectileAngle = Game1.GetAngle(character.Position + new Vector2(-20, -20), destination);
                            else
                                projectileAngle = Game1.GetAngle(character.Position + new Vector2(20, -20), destination);

                            // A CPU is hit when the cosine and the sine of its angle from the beam
                            // origin are each within 0.1 of the aim's values, which is a narrow
                            // cone. Near an angle of 0, a sine gap of 0.1 is about 5.7 degrees.
                            // The 750-unit range is measured from the caster's position, not from
                            // the offset origin.
                            if (Math.Abs(Math.Cos(angle) - Math.Cos(projectileAngle)) < 0.1 && Math.Abs(Math.Sin(angle) - Math.Sin(projectileAngle)) < 0.1 && c.Hitpoints > 0 && Game1.GetDistance(character.Position,c.Position) < 750)
                            {
                                // A CPU with no enemy is assigned the highest-indexed living
                                // player, because the loop keeps overwriting the index. For
                                // example, if players 0 and 2 are alive, it gets 2.
                                if (c.EnemyIndex == -1)
                                    for (int i = 0; i < level.Players.Count; i++)
                                        if (level.Players[i].Hitpoints > 0)
                                            c.EnemyIndex = i;

                                c.Hitpoints -= damage[currentLevel];
                                Game1.PlayEffect(EffectType.Fire, c.Position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1.5f, Color.White, -1);
                                if (c.Hitpoints <= 0)
                                    Game1.PlayEffect(EffectType.Death, c.Position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 0.8f, Color.White, -1);
                            }
                        }

                        // The boss gets the same cone, range and enemy-assignment test as the
                        // CPUs.
                        if (level.Boss != null)
                        {
                            float angle, projectileAngle;
                            if (character.Side)
                                angle = Game1.GetAngle(character.Position + new Vector2(-20, -20), level.Boss.Position);
                            else
                                angle = Game1.GetAngle(character.Position + new Vector2(20, -20), level.Boss.Position);

                            if (character.Side)
                                projectileAngle = Game1.GetAngle(character.Position + new Vector2(-20, -20), destination);
                            else
                                projectileAngle = Game1.GetAngle(character.Position + new Vector2(20, -20), destination);

                            if (Math.Abs(Math.Cos(angle) - Math.Cos(projectileAngle)) < 0.1 && Math.Abs(Math.Sin(angle) - Math.Sin(projectileAngle)) < 0.1 && level.Boss.Hitpoints > 0 && Game1.GetDistance(character.Position, level.Boss.Position) < 750)
                            {
                                if (level.Boss.EnemyIndex == -1)
                                    for (int i = 0; i < level.Players.Count; i++)
                                        if (level.Players[i].Hitpoints > 0)
                                            level.Boss.EnemyIndex = i;

                                level.Boss.Hitpoints -= damage[currentLevel];
                                Game1.PlayEffect(EffectType.Fire, level.Boss.Position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1.5f, Color.White, -1);
                                if (level.Boss.Hitpoints <= 0)
                                    Game1.PlayEffect(EffectType.Death, level.Boss.Position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 0.8f, Color.White, -1);
                            }
                        }

                        Game1.soundBank.PlayCue("FireBlastSound");
                        break;

                     case SpellType.IceShield:
                        // IceShield fires no projectile; it only sets a flag on the caster.
                        character.IceShield = true;

                        Game1.soundBank.PlayCue("IceShieldSound");
                        break;

                    case SpellType.IceStorm:
                        if (nextProjectile < projectiles.Count - 1)
                            nextProjectile++;
                        else
                            nextProjectile = 0;

                        // Random.Next(-5, 5) excludes its upper bound, so each shot is offset from
                        // the aim by a whole number of degrees from -5 to 4.
                        projectiles[nextProjectile].Shoot(character.Position, Game1.GetAngle(character.Position, destination) + MathHelper.ToRadians(Game1.random.Next(-5, 5)));

                        for (int j = 0; j < 4; j++)
                            projectiles[nextProjectile].Update();

                        Game1.soundBank.PlayCue("IceStormSound");
                        break;
                    
                }

                // The counter and the armed flag reset after every shot, so one Cast produces
                // exactly one shot.
                iterations = 0;
                active = false;
            }

            // All pooled projectiles advance every frame, whether or not a shot was fired this
            // frame.
            if (projectiles != null)
            {
                foreach (Projectile p in projectiles)
                    p.Update();
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (projectiles != null)
                foreach (Projectile p in projectiles)
                    p.Draw(spriteBatch);
        }

        public void Cast(Vector2 destination)
        {
            active = true;
            this.destination = destination;
        }
    }
}
