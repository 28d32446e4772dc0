/*
 * Represents a collectible on the level, a key, a gold coin or one of two gems. Its texture is
 * picked from its type, and it is drawn only while Active; the gem types bob up and down as they
 * are drawn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Angry_Wizards
{
    class Token
    {
        protected Vector2 position;
        protected Texture2D texture;
        protected TokenType tokenType;
        protected float layerDepth;

        int iterations;

        bool active;

        public virtual Point GridPosition
        {
            // Dividing the pixel position by the tile size with integer truncation gives the tile
            // coordinates.
            get { return new Point((int)position.X / Level.TILE_SIZE, (int)position.Y / Level.TILE_SIZE); }
        }

        public bool Active
        {
            get { return active; }
            set { active = value; }
        }
        public Vector2 Position
        {
            get { return position; }
        }
        public TokenType TokenType
        {
            get { return tokenType; }
        }

        public Token(TokenType tokenType, Vector2 position, int gridSize)
        {
            this.tokenType = tokenType;
            this.position = position;
            this.active = true;

            // A type not listed here leaves texture null.
            switch (tokenType)
            {
                case TokenType.Key:
                    texture = Game1.key;
                    break;
                case TokenType.Gold:
                    texture = Game1.goldCoin;
                    break;
                case TokenType.FireDiamond:
                    texture = Game1.fireGem;
                    break;
                case TokenType.IceDiamond:
                    texture = Game1.iceGem;
                    break;
            }

            // Depth is y divided by gridSize × TILE_SIZE, so it is 0 at the top and reaches 1 at
            // that height.
            layerDepth = position.Y / (gridSize * Level.TILE_SIZE);
        }
        public void Draw(SpriteBatch spriteBatch)
        {
            if (active)
            {
                // Only gems advance the phase counter; keys and gold keep it at 0, so sin(0) adds
                // no offset.
                if (tokenType == TokenType.FireDiamond || tokenType == TokenType.IceDiamond)
                    iterations++;
                // The bob is sin(5° × iterations) / (π/2) × 5, about ±3.2 pixels, repeating every
                // 72 draws. Game1.offset plus 125 on both axes is added, and the texture is
                // centred on the position.
                spriteBatch.Draw(texture, position + new Vector2(0, (float)Math.Sin(MathHelper.ToRadians(iterations * 5)) / MathHelper.PiOver2 * 5) + Game1.offset + new Vector2(125), null, Color.White, 0, new Vector2(texture.Width / 2, texture.Height / 2), 1f, SpriteEffects.None, layerDepth);
            }
        }
    }
}
