/*
 * Draws one texture stretched into a stored rectangle, tinted by the base class's tint and faded
 * by opacity, at the component's layer depth.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Angry_Wizards
{
    /// <summary>
    /// Defines a picture (image) on the screen. The picture is scaled to a set width and height.
    /// </summary>
    class Picture : ScreenComponent
    {
        private Texture2D texture;
        private Rectangle destinationRectangle;
        /// <summary>
        /// Draw stretches the texture to fit this rectangle, so setting Bounds both moves and
        /// resizes the picture.
        /// </summary>
        public Rectangle Bounds
        {
            get { return destinationRectangle; }
            set { destinationRectangle = value; }
        }

        public Picture(Texture2D texture, Vector2 position, float layerDepth, int opacity)
            : base(position, layerDepth)
        {
            this.opacity = opacity;
            this.texture = texture;

            destinationRectangle = new Rectangle((int)position.X, (int)position.Y, texture.Width, texture.Height);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {

            // Each tint channel is scaled by opacity/255 and alpha is set to opacity, e.g. red 200
            // at opacity 128 gives 100 (200*128/255 ≈ 100.4, truncated).
            spriteBatch.Draw(texture, destinationRectangle, null, new Color((int)(tint.R * opacity / 255f), (int)(tint.G * opacity / 255f), (int)(tint.B * opacity / 255f), (int)opacity), 0, Vector2.Zero, SpriteEffects.None, layerDepth);
            
        }
    }
}
