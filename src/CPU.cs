/*
 * Drives a computer-controlled character that either hunts players or, once given an imp level,
 * follows its owning player and fights other CPUs and the boss. The constructor reads stats and
 * one optional spell name from a text file chosen by CPU type, then takes its animations and
 * shooter flag from a switch. Each Update call ticks the spells and the freeze timer. It re-plans
 * a grid path through SetDestination every pathIterationsPerFrame calls, walks the waypoints by
 * moving parentIndex down toward zero, and attacks when attackIterations reaches
 * attackIterationsPerFrame. GetParents and CalculateG turn a node's parent chain into a list and a
 * summed step cost.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Angry_Wizards
{
    partial class CPU : Character
    {
        /// <summary>
        /// World point the CPU walks toward. It equals its own position when there is nothing to
        /// reach, and is set to each waypoint as the path is consumed.
        /// </summary>
        Vector2 destination;
        /// <summary>
        /// Path nodes used as waypoints. Update reads them from parentIndex down to index 0, and
        /// checks their Count against the give-up limits of 10 and 6.
        /// </summary>
        List<Node> pathParents;
        /// <summary>
        /// Index of the current waypoint in pathParents, or -1 when no path is being followed.
        /// </summary>
        int parentIndex;
        /// <summary>
        /// Attack range. When impLevel is not -1 it is also the radius for finding targets, and
        /// half the leash distance to the owning player.
        /// </summary>
        float targetDistance;
        /// <summary>
        /// Counts Update calls since the last re-plan; a new path is requested once it reaches
        /// pathIterationsPerFrame, which the constructor sets to 10.
        /// </summary>
        int pathIterations;
        int pathIterationsPerFrame;
        /// <summary>
        /// Index of the current target: into level.Players when impLevel is -1, into level.CPUS
        /// otherwise. -1 means no target.
        /// </summary>
        int enemyIndex;
        /// <summary>
        /// Cooldown counter. An attack fires once it reaches attackIterationsPerFrame, and it is
        /// then reset to 0.
        /// </summary>
        int attackIterations;
        int attackIterationsPerFrame;
        /// <summary>
        /// Hit points a melee hit removes directly from a player. Only the "enemy" file format
        /// supplies it, so CPUs loaded from the other format keep 0.
        /// </summary>
        int damage;
        /// <summary>
        /// True for types that attack by casting their spell instead of subtracting damage. In the
        /// hostile mode it also changes when the CPU walks.
        /// </summary>
        bool shooter;
        /// <summary>
        /// Update calls left until a freeze wears off.
        /// </summary>
        int frozenTimeLeft;
        /// <summary>
        /// -1 selects the hostile mode that hunts players. Any other value selects following player
        /// and fighting CPUs and the boss, and it is also the level of the last spell.
        /// </summary>
        int impLevel;
        /// <summary>
        /// Owner that the follower mode paths around and is leashed to; read only when impLevel is
        /// not -1.
        /// </summary>
        Player player;
        /// <summary>
        /// True while the follower mode targets level.Boss instead of a CPU. It is only set while
        /// enemyIndex is -1, and a CPU is only picked while it is false, so the two never hold at
        /// once.
        /// </summary>
        bool bossAttack;
        public int EnemyIndex
        {
            get { return enemyIndex; }
            set { enemyIndex = value; }
        }

        /// <summary>
        /// Setting this also sets the level of the last entry in spells, so the CPU needs at least
        /// one spell before this is assigned.
        /// </summary>
        public int ImpLevel
        {
            get { return impLevel; }
            set 
            {
                impLevel = value;
                spells[spells.Count - 1].CurrentLevel = value;
            }
        }

        public Player Player
        {
            get { return player; }
            set { player = value; }
        }

        /// <summary>
        /// Radius within which the hostile mode notices a living player; the follower mode searches
        /// within targetDistance instead.
        /// </summary>
        const int ENEMY_DETECT_DISTANCE = 600;

        public CPU (CPUType CPUtype, Vector2 position, Level level)
        {
            string spell;
            // Stats come from one text file per CPU type, one value per line. If the first line is
            // "enemy", the file also holds max hit points first and damage just before the spell
            // name; otherwise both are absent.
            StreamReader sr = new StreamReader("Content/Characters/CPUs/" + CPUtype.ToString() + ".txt");
          
            impLevel = -1;

            if (sr.ReadLine() == "enemy")
            {
                // TryParse writes 0 when a line does not parse, so a malformed value leaves that
                // stat at 0 instead of throwing.
                Int32.TryParse(sr.ReadLine(), out maxHitpoints);
                Single.TryParse(sr.ReadLine(), out speed);
                Int32.TryParse(sr.ReadLine(), out frameSize.X);
                Int32.TryParse(sr.ReadLine(), out frameSize.Y);
                Int32.TryParse(sr.ReadLine(), out iterationsPerFrame);
                Single.TryParse(sr.ReadLine(), out targetDistance);
                Int32.TryParse(sr.ReadLine(), out attackIterationsPerFrame);
                Int32.TryParse(sr.ReadLine(), out damage);
                spell = sr.ReadLine();

                sr.Close();
            }
            else
            {
                // The first line was already consumed by the check above, so this format starts
                // directly with speed.
                Single.TryParse(sr.ReadLine(), out speed);
                Int32.TryParse(sr.ReadLine(), out frameSize.X);
                Int32.TryParse(sr.ReadLine(), out frameSize.Y);
                Int32.TryParse(sr.ReadLine(), out iterationsPerFrame);
                Single.TryParse(sr.ReadLine(), out targetDistance);
                Int32.TryParse(sr.ReadLine(), out attackIterationsPerFrame);

                spell = sr.ReadLine();

                sr.Close();

                // This format carries no hit points, so these CPUs get a fixed 999.
                maxHitpoints = 999;
            }
            // A spell name of "null" means no spell, and no list is created here.
            if (spell != "null")
            {
                spells = new List<Spell>();
                // Only these four names add a spell. The level assignment below indexes the last
                // entry, so the name must match one of them.
                switch (spell)
                {
                    case "GreenBall":
                        spells.Add(new Spell(SpellType.GreenBall, this));
                        break;
                    case "GreenBlast":
                        spells.Add(new Spell(SpellType.GreenBlast, this));
                        break;
                    case "FireballImp":
                        spells.Add(new Spell(SpellType.FireballImp, this));
                        break;
                    case "IceballImp":
                        spells.Add(new Spell(SpellType.IceballImp, this));
                        break;
                }

                // New spells start at level 1; the ImpLevel setter later overwrites the same
                // entry.
                spells[spells.Count-1].CurrentLevel = 1;
            }

            // Assigns shared animation textures from Game1 and sets shooter. Goblin, Orc, Snake
            // and PacMonster are melee; EvilImp, EvilWizard, FireImp and IceImp are shooters.
            switch (CPUtype)
            {
                case CPUType.Goblin:
                    idle_Left = Game1.goblin_Idle_Left;
                    idle_Right = Game1.goblin_Idle_Right;
                    attack_Left = Game1.goblin_Attack_Left;
                    attack_Right = Game1.goblin_Attack_Right;
                    walk_Left = Game1.goblin_Walk_Left;
                    walk_Right = Game1.goblin_Walk_Right;

                    shooter = false;

                    break;

                case CPUType.Orc:
                    idle_Left = Game1.orc_Idle_Left;
                    idle_Right = Game1.orc_Idle_Right;
                    attack_Left = Game1.orc_Attack_Left;
                    attack_Right = Game1.orc_Attack_Right;
                    walk_Left = Game1.orc_Walk_Left;
                    walk_Right = Game1.orc_Walk_Right;

                    shooter = false;

                    break;

                case CPUType.Snake:
                    idle_Left = Game1.snake_Idle_Left;
                    idle_Right = Game1.snake_Idle_Right;
                    attack_Left = Game1.snake_Attack_Left;
                    attack_Right = Game1.snake_Attack_Right;
                    walk_Left = Game1.snake_Walk_Left;
                    walk_Right = Game1.snake_Walk_Right;

                    shooter = false;

                    break;

                case CPUType.PacMonster:
                    idle_Left = Game1.pacMonster_Idle_Left;
                    idle_Right = Game1.pacMonster_Idle_Right;
                    attack_Left = Game1.pacMonster_Attack_Left;
                    attack_Right = Game1.pacMonster_Attack_Right;
                    walk_Left = Game1.pacMonster_Walk_Left;
                    walk_Right = Game1.pacMonster_Walk_Right;

                    shooter = false;

                    break;

                case CPUType.EvilImp:
                    idle_Left = Game1.evilImp_Idle_Left;
                    idle_Right = Game1.evilImp_Idle_Right;
                    attack_Left = Game1.evilImp_Attack_Left;
                    attack_Right = Game1.evilImp_Attack_Right;
                    walk_Left = Game1.evilImp_Walk_Left;
                    walk_Right = Game1.evilImp_Walk_Right;

                    shooter = true;

                    break;

                case CPUType.EvilWizard:
                    idle_Left = Game1.evilWizard_Idle_Left;
                    idle_Right = Game1.evilWizard_Idle_Right;
                    attack_Left = Game1.evilWizard_Attack_Left;
                    attack_Right = Game1.evilWizard_Attack_Right;
                    walk_Left = Game1.evilWizard_Walk_Left;
                    walk_Right = Game1.evilWizard_Walk_Right;

                    shooter = true;

                    break;

                case CPUType.FireImp:
                    idle_Left = Game1.fireImp_Idle_Left;
                    idle_Right = Game1.fireImp_Idle_Right;
                    attack_Left = Game1.fireImp_Attack_Left;
                    attack_Right = Game1.fireImp_Attack_Right;
                    walk_Left = Game1.fireImp_Walk_Left;
                    walk_Right = Game1.fireImp_Walk_Right;

                    shooter = true;

                    break;

                case CPUType.IceImp:
                    idle_Left = Game1.iceImp_Idle_Left;
                    idle_Right = Game1.iceImp_Idle_Right;
                    attack_Left = Game1.iceImp_Attack_Left;
                    attack_Right = Game1.iceImp_Attack_Right;
                    walk_Left = Game1.iceImp_Walk_Left;
                    walk_Right = Game1.iceImp_Walk_Right;

                    shooter = true;

                    break;
            }

            // Destination equals position, so the first Update treats the CPU as already arrived.
            // parentIndex -1 means no waypoint is queued.
            mode = Mode.idle;

            this.position = position;
            destination = position;
            parentIndex = -1;

            this.level = level;

            // pathIterations starts at 0, so the first re-plan waits ten calls.
            pathIterationsPerFrame = 10;
            enemyIndex = -1;

            attackIterations = 0;
            pathIterations = 0;

            hitpoints = maxHitpoints;

            bossAttack = false;
        }

        public void Update()
        {  
            // Spells update before any other check, so they keep running while the CPU is frozen
            // or dead.
            if (spells != null)
            {
                foreach (Spell spell in spells)
                    spell.Update();
            }
            
            // The freeze is counted down here. Freeze(60) clears after 60 calls, and the tint then
            // returns to white.
            if (frozen)
            {
                frozenTimeLeft--;

                if (frozenTimeLeft <= 0)
                {
                    frozen = false;
                    tint = Color.White;
                }
            }

            // A CPU at zero or fewer hit points skips all behaviour, including the base Update
            // call.
            if (hitpoints > 0)
            {
                if (impLevel == -1)
                {
                    // The start value lies above ENEMY_DETECT_DISTANCE, so the first living player
                    // in range always passes the nearest-player comparison.
                    float enemyDistance = 10000;
                    // The counter keeps rising while there is no target. Once ten calls have
                    // passed since the last re-plan, a newly found target gets a path on the very
                    // next call.
                    pathIterations++;

                    if (pathIterations >= pathIterationsPerFrame && enemyIndex != -1)
                    {
                        pathIterations = 0;

                        // Re-plans to the target's current position, so the chase follows a moving
                        // player.
                        SetDestination(level.Players[enemyIndex].Position);

                        // A path of 10 or more nodes counts as too far. The target is dropped and
                        // the CPU goes idle, so it only chases players reachable in fewer than ten
                        // nodes.
                        if (pathParents.Count < 10)
                        { }
                        else
                        {
                            enemyIndex = -1;
                            parentIndex = -1;
                            mode = Mode.idle;
                        }
                    }

                    if (enemyIndex == -1)
                    {
                        // Picks the nearest living player within ENEMY_DETECT_DISTANCE; if none is
                        // in range, enemyIndex stays -1.
                        for (int i = 0; i < level.Players.Count; i++)
                        {
                            if (Game1.GetDistance(position, level.Players[i].Position) <= ENEMY_DETECT_DISTANCE && Game1.GetDistance(position, level.Players[i].Position) < enemyDistance && level.Players[i].Hitpoints > 0)
                            {
                                enemyDistance = Game1.GetDistance(position, level.Players[i].Position);
                                enemyIndex = i;
                            }
                        }
                    }
                    else
                    {
                        // The index can outlive the player list, so it is range-checked before the
                        // hit point read below.
                        if (level.Players.Count < enemyIndex + 1)
                        {
                            enemyIndex = -1;
                            parentIndex = -1;
                            mode = Mode.idle;
                        }
                        else if (level.Players[enemyIndex].Hitpoints <= 0)
                        {
                            enemyIndex = -1;
                            parentIndex = -1;
                            mode = Mode.idle;
                        }
                    }

                    // Melee movement: walk while more than 150 units from destination; otherwise
                    // count the waypoint as reached and take the next one.
                    if (!shooter)
                    {
                        if (Game1.GetDistance(position, destination) > 150)
                        {
                            SetVelocity();
                            mode = Mode.walk;
                        }
                        else
                        {
                            // The node position goes through Level.GetCoordinates and is offset by
                            // 125 on both axes to give the next destination.
                            if (parentIndex >= 0)
                                destination = Level.GetCoordinates(pathParents[parentIndex].Position) + new Vector2(125);

                            // parentIndex moves toward 0 and then stays there. The final waypoint
                            // is reapplied on each call, and from then on the attack logic below
                            // runs.
                            if (parentIndex > 0)
                                parentIndex--;
                            else
                            {
                                // The cooldown only advances at the end of a path or with no path,
                                // so a melee CPU that is still walking never builds up an attack.
                                attackIterations++;

                                // Keeps the attack mode set by a hit; otherwise a standing CPU
                                // shows idle.
                                if (mode != Mode.attack)
                                    mode = Mode.idle;

                                // Example: with attackIterationsPerFrame 30, a hit lands every 30
                                // calls spent standing in range. While the player is out of range
                                // the counter keeps growing, so the first hit is immediate once
                                // they step into targetDistance.
                                if (attackIterations >= attackIterationsPerFrame && enemyIndex != -1 && Game1.GetDistance(position, level.Players[enemyIndex].Position) <= targetDistance)
                                {
                                    if (level.Players[enemyIndex].Hitpoints > 0)
                                    {
                                        attackIterations = 0;
                                        mode = Mode.attack;

                                        // Melee damage is applied straight to the player's hit
                                        // points; no spell is involved.
                                        level.Players[enemyIndex].Hitpoints -= damage;

                                        // On a kill: death effect at a random rotation, one life
                                        // taken, target and path cleared, and the shared respawn
                                        // timer set to 200.
                                        if (level.Players[enemyIndex].Hitpoints <= 0)
                                        {
                                            Game1.PlayEffect(EffectType.Death, level.Players[enemyIndex].Position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 0.8f, Color.White, -1);
                                            level.Players[enemyIndex].Lives--;
                                            enemyIndex = -1;
                                            parentIndex = -1;
                                            mode = Mode.idle;

                                            Game1.respawnTimeLeft = 200;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Shooters act only while they have a target; with none they neither walk
                        // nor attack here.
                        if (enemyIndex != -1)
                        {
                            // Walks only while the waypoint is more than 150 away and the target
                            // is out of range. Coming within targetDistance stops movement
                            // wherever the CPU stands.
                            if (Game1.GetDistance(position, destination) > 150 && Game1.GetDistance(position, level.Players[enemyIndex].Position) > targetDistance)
                            {
                                SetVelocity();
                                mode = Mode.walk;
                            }
                            else if (Game1.GetDistance(position, level.Players[enemyIndex].Position) > targetDistance)
                            {
                                if (parentIndex >= 0)
                                    destination = Level.GetCoordinates(pathParents[parentIndex].Position) + new Vector2(125);

                                if (parentIndex > 0)
                                    parentIndex--;
                            }
                            else
                            {
                                // Inside range the path is abandoned and the cooldown counts
                                // toward the next cast.
                                parentIndex = -1;
                                attackIterations++;

                                if (mode != Mode.attack)
                                    mode = Mode.idle;

                                if (attackIterations >= attackIterationsPerFrame && enemyIndex != -1 && Game1.GetDistance(position, level.Players[enemyIndex].Position) <= targetDistance)
                                {
                                    if (level.Players[enemyIndex].Hitpoints > 0)
                                    {
                                        attackIterations = 0;
                                        mode = Mode.attack;

                                        // The spell is cast at the target's current position. The
                                        // kill check right after only sees hit points that are
                                        // already at or below zero when Cast returns.
                                        spells[currentSpell].Cast(level.Players[enemyIndex].Position);

                                        if (level.Players[enemyIndex].Hitpoints <= 0)
                                        {
                                            Game1.PlayEffect(EffectType.Death, level.Players[enemyIndex].Position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 0.8f, Color.White, -1);
                                            level.Players[enemyIndex].Lives--;
                                            enemyIndex = -1;
                                            parentIndex = -1;
                                            mode = Mode.idle;

                                            Game1.respawnTimeLeft = 200;
                                        }

                                    }
                                }
                            }
                        }
                    }
                    // Calls the Rectangle overload of Update with a box that starts at -100000 on
                    // both axes and is 200 times the level's grid size times TILE_SIZE, far larger
                    // than the level.
                    Update(new Rectangle(-100000, -100000, level.GridSize.X * Level.TILE_SIZE * 200, level.GridSize.Y * Level.TILE_SIZE * 200));
                }
                else
                {
                    // Follower mode (impLevel not -1): stays near player and fights level.CPUS and
                    // level.Boss.
                    float enemyDistance = 10000;
                    // A fresh random angle on each call places the follow point somewhere on a
                    // circle around the owner.
                    float theta = (float)Game1.random.NextDouble()*MathHelper.TwoPi;
                    pathIterations++;

                    // With no target, every tenth call re-plans to a point (Imps.Count - 1) * 30
                    // from the owner at angle theta. With 3 imps that radius is 60; a lone imp
                    // paths to the owner's own position.
                    if (pathIterations >= pathIterationsPerFrame && enemyIndex == -1 && !bossAttack)
                    {
                        pathIterations = 0;
                        SetDestination(player.Position + new Vector2((float)Math.Cos(theta), (float)Math.Sin(theta))*(player.Imps.Count-1)*30);
                    }
                    else if (enemyIndex != -1 && pathIterations >= pathIterationsPerFrame && Game1.GetDistance(position, level.CPUS[enemyIndex].position) > targetDistance)
                    {
                        // A CPU target is re-planned to only while it is beyond targetDistance. A
                        // path of 6 or more nodes drops the target and erases the path.
                        pathIterations = 0;

                        SetDestination(level.CPUS[enemyIndex].position);

                        if (pathParents.Count < 6)
                        { }
                        else
                        {
                            enemyIndex = -1;
                            ErasePath();
                        }
                    }
                        
                    else if (bossAttack && pathIterations >= pathIterationsPerFrame && Game1.GetDistance(position, level.Boss.position) > targetDistance)
                    {
                        // Same rule for the boss, except that bossAttack is cleared.
                        pathIterations = 0;

                        SetDestination(level.Boss.position);

                        if (pathParents.Count < 6)
                        { }
                        else
                        {
                            bossAttack = false;
                            ErasePath();
                        }
                    }

                    // CPUs take priority: the boss is only considered when no living CPU is within
                    // targetDistance.
                    if (enemyIndex == -1 && !bossAttack)
                    {
                        for (int i = 0; i < level.CPUS.Count; i++)
                        {
                            if (Game1.GetDistance(position, level.CPUS[i].Position) <= targetDistance && Game1.GetDistance(position, level.CPUS[i].Position) < enemyDistance && level.CPUS[i].hitpoints > 0)
                            {
                                enemyDistance = Game1.GetDistance(position, level.CPUS[i].Position);
                                enemyIndex = i;
                                
                            }
                        }

                        // bossAttack is only set when level.Boss is non-null, and the boss reads
                        // further down rely on that.
                        if (enemyIndex == -1 && level.Boss != null)
                        {
                            if (Game1.GetDistance(position, level.Boss.position) <= targetDistance && Game1.GetDistance(position, level.Boss.position) < enemyDistance && level.Boss.hitpoints > 0)
                            {
                                enemyDistance = Game1.GetDistance(position, level.Boss.position);
                                bossAttack = true;
                            }
                        }
                    }
                    else
                    {
                        // Leash: a target is dropped once it dies or once the owner is at least
                        // twice targetDistance away, for example 600 when targetDistance is 300.
                        if (enemyIndex != -1)
                        {
                            if (level.CPUS[enemyIndex].hitpoints <= 0 || Game1.GetDistance(position, player.Position) >= targetDistance*2)
                                enemyIndex = -1;
                        }
                        else
                        {
                            // This branch is reached only with bossAttack set, because the outer
                            // test fails only when enemyIndex or bossAttack is set.
                            if (level.Boss.hitpoints <= 0 || Game1.GetDistance(position, player.Position) >= targetDistance*2)
                                bossAttack = false;
                        }
                    }

                    // Followers count a waypoint as reached within 200 units, wider than the
                    // hostile mode's 150.
                    if (Game1.GetDistance(position, destination) > 200)
                    {
                        SetVelocity();
                        mode = Mode.walk;
                    }
                    else
                    {
                        if (parentIndex >= 0)
                            destination = Level.GetCoordinates(pathParents[parentIndex].Position) + new Vector2(125);

                        if (parentIndex > 0)
                            parentIndex--;
                        else
                        {
                            if (mode != Mode.attack)
                                mode = Mode.idle;

                            // Unlike the hostile mode, the cooldown only runs while a living
                            // target exists, and there is no range test before casting; reaching
                            // the end of the path is enough.
                            if (enemyIndex != -1 && level.CPUS[enemyIndex].hitpoints > 0)
                            {
                                attackIterations++;

                                if (attackIterations >= attackIterationsPerFrame)
                                {
                                    attackIterations = 0;
                                    mode = Mode.attack;

                                    spells[currentSpell].Cast(level.CPUS[enemyIndex].Position);

                                    if (level.CPUS[enemyIndex].Hitpoints <= 0)
                                    {
                                        Game1.PlayEffect(EffectType.Death, level.CPUS[enemyIndex].Position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 0.8f, Color.White, -1);
                                        enemyIndex = -1;
                                        mode = Mode.idle;
                                    }
                                }
                            }
                            else if (bossAttack && level.Boss.hitpoints > 0)
                            {
                                attackIterations++;

                                if (attackIterations >= attackIterationsPerFrame)
                                {
                                    attackIterations = 0;
                                    mode = Mode.attack;

                                    spells[currentSpell].Cast(level.Boss.position);

                                    if (level.Boss.hitpoints <= 0)
                                    {
                                        Game1.PlayEffect(EffectType.Death, level.Boss.position, (float)Game1.random.NextDouble() * MathHelper.TwoPi, 1f, Color.White, -1);
                                        bossAttack = false;
                                        mode = Mode.idle;
                                    }
                                }
                            }
                            // The path is cleared on every call that reaches its end, so the next
                            // re-plan starts a fresh waypoint walk.
                            parentIndex = -1;
                        }
                    }
                    Update(new Rectangle(-100000, -100000, level.GridSize.X * Level.TILE_SIZE * 200, level.GridSize.Y * Level.TILE_SIZE * 200));
                }
            }


        }

        /// <summary>
        /// Spells are drawn first, then the character through the base Draw.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (spells != null)
            {
                foreach (Spell spell in spells)
                    spell.Draw(spriteBatch);
            }

            base.Draw(spriteBatch);
        }

        /// <summary>
        /// Converts both ends to grid coordinates and runs PathFinding with the goal first and the
        /// CPU's own cell last. The parameter hides the destination field, which stays unchanged
        /// here; the field only moves as Update takes waypoints.
        /// </summary>
        public void SetDestination(Vector2 destination)
        {
            PathFinding(Level.GetCoordinates(destination), level.GridSize, level.Grid, Level.GetCoordinates(position));
        }

        /// <summary>
        /// Sets a unit-length velocity toward destination from the angle between the two points.
        /// side becomes true when X &gt;= 0, which includes moving straight up or down.
        /// </summary>
        private void SetVelocity()
        {
            float angle = Game1.GetAngle(position, destination);

            velocity = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));

            if (velocity.X >= 0)
                side = true;
            else
                side = false;
        }

        /// <summary>
        /// A new freeze replaces any remaining time instead of adding to it. The bluish tint stays
        /// until Update counts frozenTimeLeft down to 0.
        /// </summary>
        public void Freeze(int time)
        {
            frozen = true;
            frozenTimeLeft = time;
            tint = new Color(200, 200, 255);
        }

        /// <summary>
        /// Setting destination to the current position makes the next Update treat the waypoint as
        /// reached, and parentIndex -1 stops waypoint reads. An attack mode already in progress is
        /// kept.
        /// </summary>
        public void ErasePath()
        {
            destination = position;
            parentIndex = -1;
            
            if (mode != Mode.attack)
                mode = Mode.idle;
        }

        /// <summary>
        /// Returns the node followed by each ancestor up to the root; for example, A to B to root C
        /// gives [A, B, C]. A node with no parent gives an empty list, not a list holding itself.
        /// </summary>
        List<Node> GetParents(Node node)
        {
            List<Node> parents = new List<Node>();

            GetParents(node, ref parents);

            return parents;
        }

        /// <summary>
        /// Recursive helper that adds the node and then its parent before recursing. Contains skips
        /// entries already in the list, so each node appears once.
        /// </summary>
        void GetParents(Node node, ref List<Node> parents)
        {
            if (node.Parent != null)
            {
                if (!parents.Contains(node))
                    parents.Add(node);

                if (!parents.Contains(node.Parent))
                    parents.Add(node.Parent);

                GetParents(node.Parent, ref parents);
            }
        }

        /// <summary>
        /// Step cost between neighbouring nodes: 10 when they share a row or column, 14 for a
        /// diagonal, roughly 10 times the square root of 2.
        /// </summary>
        int CalculateG(Node node1, Node node2)
        {
            if (node1.Position.X == node2.Position.X || node1.Position.Y == node2.Position.Y)
                return 10;
            else
                return 14;
        }

        /// <summary>
        /// Sums the step costs along the parent chain. Example: A at (2,3), parent B at (3,3), root
        /// C at (4,4) gives 10 + 14 = 24. A node without a parent returns -1.
        /// </summary>
        int CalculateG(Node node)
        {
            if (node.Parent != null)
            {
                List<Node> parents = GetParents(node);
                int G = 0;

                for (int i = 0; i < parents.Count - 1; i++)
                    G += CalculateG(parents[i], parents[i + 1]);

                return G;
            }
            else
                return -1;
        }
    }
}
