/*
 * Plays a one-shot animation from a horizontal sprite sheet. The constructor picks a shared Game1
 * texture, frame size and speed by type; Play places, tints and activates it; each Draw then shows
 * the current frame and, unless Game1.paused is set, advances it until the last column switches
 * the effect off.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Angry_Wizards
{
    public enum EffectType { Fire, Ice, FlameExplosion, Death, Green }
    class Effect
    {
        Vector2 position;
        Vector2 origin;
        Texture2D texture;
        float scale;
        float rotation;
        int frame;
        Point frameSize;
        bool active;
        Color tint;
        float layerDepth;
        int iterations;
        int iterationsPerFrame;
        public Effect(EffectType effectType)
        {
            // Rotation, scale and tint set here are overwritten by Play, so what persists per type
            // is the sheet, frame size, speed and origin.
            switch (effectType)
            {
                case EffectType.Fire:
                    texture = Game1.fire;
                    iterationsPerFrame = 5;
                    frameSize = new Point(50, 50);
                    rotation = 0;
                    scale = 1.5f;
                    // The single-value Vector2 constructor sets X and Y alike, so 50-pixel frames
                    // get origin (25, 25), the centre of a square frame.
                    origin = new Vector2(frameSize.X / 2);
                    tint = Color.White;
                    break;
                case EffectType.Ice:
                    texture = Game1.ice;
                    iterationsPerFrame = 5;
                    frameSize = new Point(50, 50);
                    rotation = 0;
                    scale = 1.5f;
                    origin = new Vector2(frameSize.X / 2);
                    tint = Color.White;
                    break;
                case EffectType.FlameExplosion:
                    texture = Game1.flameExplosion;
                    iterationsPerFrame = 5;
                    frameSize = new Point(500, 500);
                    rotation = 0;
                    scale = 1f;
                    origin = new Vector2(frameSize.X / 2);
                    tint = Color.White;
                    break;
                case EffectType.Death:
                    texture = Game1.death;
                    iterationsPerFrame = 6;
                    frameSize = new Point(300, 300);
                    rotation = 0;
                    scale = 1f;
                    origin = new Vector2(frameSize.X / 2);
                    tint = Color.White;
                    break;
                case EffectType.Green:
                    texture = Game1.green;
                    iterationsPerFrame = 5;
                    frameSize = new Point(50, 50);
                    rotation = 0;
                    scale = 1f;
                    origin = new Vector2(frameSize.X / 2);
                    tint = Color.White;
                    break;
            }
            iterations = 0;
        }
        public void Draw(SpriteBatch spriteBatch)
        {
            if (active)
            {
                if (!Game1.paused)
                    iterations++;
                DrawFrame(spriteBatch);
                if (!Game1.paused)
                {
                    // The counter rises before drawing and the frame changes only after, so at 5
                    // each frame stays for five unpaused Draw calls.
                    if (iterations == iterationsPerFrame)
                    {
                        iterations = 0;
                        frame++;
                        // Frame count is sheet width over frame width, e.g. a 500-pixel sheet of
                        // 50-pixel frames has 10 frames; reaching that index ends the effect and
                        // rewinds it to frame 0 for the next Play.
                        if (frame == texture.Width / frameSize.X)
                        {
                            active = false;
                            frame = 0;
                        }
                    }
                }
            }
        }
        void DrawFrame(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(texture, position + Game1.offset, new Rectangle(frame * frameSize.X, 0, frameSize.X, frameSize.Y), tint, rotation, origin, scale, SpriteEffects.None, layerDepth);
        }
        /// <summary>
        /// Play leaves frame and iterations untouched, so calling it on a running effect moves it
        /// without restarting the animation.
        /// </summary>
        public void Play(Vector2 position, int gridSize, float rotation, float scale, Color tint, float layerDepth)
        {
            this.rotation = rotation;
            this.scale = scale;
            this.tint = tint;
            active = true;
            this.position = position;
            // Passing -1 derives depth from vertical position over map height, e.g. with gridSize
            // times TILE_SIZE equal to 800, Y 390 gives (390 + 10) / 800 = 0.5.
            if (layerDepth == -1)
                this.layerDepth = (position.Y + 10) / (gridSize * Level.TILE_SIZE);
            else
                this.layerDepth = layerDepth;
        }
    }
}
