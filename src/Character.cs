/*
 * Abstract base for on-screen characters. It holds left and right idle, walk and attack textures,
 * hitpoints, spells and a movement velocity, and it reads camera and player state through Game1's
 * static members. A subclass calls the protected Update each tick. Update moves the character when
 * it is in a walking mode and then recomputes its layer depth from its vertical position. Draw
 * picks the texture for the current mode and facing, and it also advances the attack and walk
 * timers, so animation only progresses while Draw runs and the game is not paused.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;

namespace Angry_Wizards
{
    abstract class Character
    {
        protected Vector2 position;
        protected Level level;

        protected Texture2D idle_Right, idle_Left;
        protected Texture2D walk_Right, walk_Left;
        protected Texture2D attack_Right, attack_Left;
        protected Point frameSize;

        protected Color tint;
        protected float layerDepth;

        protected Mode mode;
        /// <summary>
        /// True selects the right-facing textures, false the left-facing ones.
        /// </summary>
        protected bool side;
        /// <summary>
        /// Walk animation state: frame is the column shown from the walk strip, and iterations
        /// counts Draw calls since the frame last changed.
        /// </summary>
        int frame, iterations;
        protected int iterationsPerFrame;
        protected Vector2 velocity;
        protected float speed;

        protected int hitpoints, maxHitpoints;
        /// <summary>
        /// Shortens the walk frame period: a new frame is shown every iterationsPerFrame -
        /// iterationsExtra draws, so 8 and 2 give one every 6 draws.
        /// </summary>
        protected int iterationsExtra;

        protected List<Spell> spells;
        protected int currentSpell;

        /// <summary>
        /// The attack pose is held for attackIterationsPerFrame unpaused Draw calls, counted in
        /// attackIterations.
        /// </summary>
        int attackIterations, attackIterationsPerFrame;

        protected bool iceShield;

        Texture2D shadow;

        Texture2D hitpointsBar, hitpointsTexture;

        /// <summary>
        /// While set, Move applies only a quarter of the normal step on each axis.
        /// </summary>
        protected bool frozen;

        #region Properties

        /// <summary>
        /// Setting the level also hands it to every spell, so spells created before the level is
        /// assigned still point at it; a null spell list is skipped.
        /// </summary>
        public Level Level
        {
            get { return level; }
            set
            {
                level = value;
                if (spells != null)
                {
                    foreach (Spell s in spells)
                        s.Level = value;
                }
            }
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Point FrameSize
        {
            get { return frameSize; }
        }

        /// <summary>
        /// The setter places the character at tile * TILE_SIZE + 125 on each axis, so grid (0, 0)
        /// maps to pixel (125, 125).
        /// </summary>
        public virtual Point GridPosition
        {
            get { return Level.GetCoordinates(position); }

            set { position = new Vector2((value.X * Level.TILE_SIZE) + 125, (value.Y * Level.TILE_SIZE) + 125); }
        }

        public bool Side
        {
            get { return side; }
        }

        public bool IceShield
        {
            get { return iceShield; }
            set { iceShield = value; }
        }

        /// <summary>
        /// Writes are dropped entirely while the ice shield is up, so both damage and healing
        /// through this setter are ignored until IceShield is cleared.
        /// </summary>
        public int Hitpoints
        {
            get{ return hitpoints; }
            set { if (!iceShield) hitpoints = value; }
        }

        public int MaxHitpoints
        {
            get { return maxHitpoints; }
        }

        #endregion

        /// <summary>
        /// Reads the shared shadow and hitpoints-bar textures from Game1 statics, so those must be
        /// loaded before any character is constructed.
        /// </summary>
        public Character()
        {
            tint = Color.White;

            attackIterations = 0;
            attackIterationsPerFrame = 7;

            shadow = Game1.shadow;

            hitpointsBar = Game1.hitpointsBar;
            hitpointsTexture = Game1.hitpoints;
        }

        /// <summary>
        /// Idle and attack modes do not move; walking modes call Move first so the depth computed
        /// below matches the new position.
        /// </summary>
        protected void Update(Rectangle titleSafeArea)
        {
            switch (mode)
            {
                case Mode.walk:
                case Mode.walkAttack:
                    Move(titleSafeArea);
                    break;
            }

            // Depth is the sprite's bottom edge as a fraction of the level height in pixels, so
            // characters lower on screen get a larger depth; values of 0.98 or more are pulled
            // back to 0.95.
            layerDepth = (position.Y + frameSize.Y / 2) / (Level.TILE_SIZE * level.GridSize.Y);
            if (layerDepth >= 0.98f)
                layerDepth = 0.95f;
        }

        /// <summary>
        /// A character with 0 or fewer hitpoints draws nothing, not even its shadow, and its
        /// animation timers stop.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (hitpoints > 0)
            {
                switch (mode)
                {
                    case Mode.idle:
                        if (side)
                            spriteBatch.Draw(idle_Right, position + Game1.offset, null, tint, 0, new Vector2(idle_Right.Width / 2, idle_Right.Height / 2), 1, SpriteEffects.None, layerDepth);
                        else
                            spriteBatch.Draw(idle_Left, position + Game1.offset, null, tint, 0, new Vector2(idle_Left.Width / 2, idle_Left.Height / 2), 1, SpriteEffects.None, layerDepth);
                        break;

                    case Mode.attack:
                    case Mode.walkAttack:
                        if (side)
                            spriteBatch.Draw(attack_Right, position + Game1.offset, null, tint, 0, new Vector2(attack_Right.Width / 2, attack_Right.Height / 2), 1, SpriteEffects.None, layerDepth);
                        else
                            spriteBatch.Draw(attack_Left, position + Game1.offset, null, tint, 0, new Vector2(attack_Left.Width / 2, attack_Left.Height / 2), 1, SpriteEffects.None, layerDepth);

                        // With attackIterationsPerFrame at 7, the attack texture shows for 7
                        // unpaused draws; then the mode drops back to walk if velocity is
                        // non-zero, otherwise to idle, and walkAttack ends the same way.
                        if (!Game1.paused)
                        {
                            attackIterations++;
                            if (attackIterations >= attackIterationsPerFrame)
                            {
                                attackIterations = 0;
                                if (velocity.Length() > 0)
                                    mode = Mode.walk;
                                else
                                    mode = Mode.idle;
                            }
                        }
                        break;

                    case Mode.walk:
                        if (side)
                            DrawFrame(spriteBatch, walk_Right, frame);
                        else
                            DrawFrame(spriteBatch, walk_Left, frame);

                        if (!Game1.paused)
                        {
                            iterations++;
                            // The frame count is the left walk strip's width divided by
                            // frameSize.X, so both walk strips need the same number of frames; a
                            // 256-wide strip with 64-wide frames wraps after frame 3.
                            if (iterations >= iterationsPerFrame - iterationsExtra)
                            {
                                iterations = 0;
                                frame++;
                                if (frame >= walk_Left.Width / frameSize.X)
                                    frame = 0;
                            }
                        }
                        break;
                }

                // The shadow sits 0.9 of half the frame height below the centre and is drawn at a
                // depth 0.01 less than the character's.
                spriteBatch.Draw(shadow, position + Game1.offset + new Vector2(0, frameSize.Y / 2 * 0.9f), null, Color.White, 0, new Vector2(shadow.Width / 2, shadow.Height / 2), 1, SpriteEffects.None, layerDepth - 0.01f);
            }
        }

        private void DrawFrame(SpriteBatch spriteBatch, Texture2D anim, int frame)
        {
            spriteBatch.Draw(anim, position + Game1.offset, new Rectangle(frame * frameSize.X, 0, frameSize.X, frameSize.Y), tint, 0, new Vector2(frameSize.X / 2, frameSize.Y / 2), 1, SpriteEffects.None, layerDepth);
        }

        /// <summary>
        /// Each axis is tried on its own. The step is applied only if this character stays inside
        /// the title-safe area. The camera is then recomputed, and the step is undone if any living
        /// player falls outside the area, so one character cannot drag the shared camera off
        /// another.
        /// </summary>
        private void Move(Rectangle titleSafeArea)
        {
            bool xWorks = true, yWorks = true;

            if (position.X + velocity.X * speed + Game1.offset.X - frameSize.X / 2 > titleSafeArea.X && position.X + velocity.X * speed + Game1.offset.X + frameSize.X / 2 < titleSafeArea.X + titleSafeArea.Width)
            {
                if (!frozen) 
                    position.X += velocity.X * speed;
                else 
                    position.X += velocity.X * speed / 4;

                // HandleCamera changes Game1.offset, so players' screen positions are tested only
                // after it, and it is called again after an undo.
                Game1.HandleCamera();
                for (int i = 0; i < Game1.players.Count; i++)
                {
                    // Players with no hitpoints are ignored, so a dead player never blocks
                    // movement.
                    if (!(Game1.players[i].position.X + Game1.offset.X - Game1.players[i].frameSize.X / 2 > titleSafeArea.X && Game1.players[i].position.X + Game1.offset.X + Game1.players[i].frameSize.X / 2 < titleSafeArea.X + titleSafeArea.Width) && Game1.players[i].hitpoints > 0) 
                        xWorks = false;
                }
                if (!xWorks)
                    if (!frozen) 
                        position.X -= velocity.X * speed;
                    else 
                        position.X -= velocity.X * speed / 4;

                Game1.HandleCamera();
            }

            // The lower edge uses frameSize.Y - frameSize.Y / 2 so odd heights are covered: with
            // height 65 the check spans 32 pixels above the centre and 33 below.
            if (position.Y + velocity.Y * speed + Game1.offset.Y - frameSize.Y / 2 > titleSafeArea.Y && position.Y + velocity.Y * speed + Game1.offset.Y + (frameSize.Y - frameSize.Y / 2) < titleSafeArea.Y + titleSafeArea.Height)
            {
                if(!frozen)
                    position.Y += velocity.Y * speed;
                else
                    position.Y += velocity.Y * speed / 4;

                Game1.HandleCamera();
                for (int i = 0; i < Game1.players.Count; i++)
                {
                    if (!(Game1.players[i].position.Y + Game1.offset.Y - Game1.players[i].frameSize.Y / 2 > titleSafeArea.Y && Game1.players[i].position.Y + Game1.offset.Y + (Game1.players[i].frameSize.Y - Game1.players[i].frameSize.Y / 2) < titleSafeArea.Y + titleSafeArea.Height) && Game1.players[i].hitpoints > 0) 
                        yWorks = false;
                }

                if (!yWorks)
                    if (!frozen)
                        position.Y -= velocity.Y * speed;
                    else
                        position.Y -= velocity.Y * speed / 4;

                Game1.HandleCamera();
            }
        }
    }
}
