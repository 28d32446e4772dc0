/*
 * Holds the drawing state shared by everything placed on a screen: position, scale, depth, opacity
 * on a 0 to 255 scale, tint, and the position it was created at. Subclasses read these fields in
 * Draw, and Screen resets Position from OriginalPosition after a fade-out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Angry_Wizards
{
    abstract class ScreenComponent
    {
        protected Vector2 position;
        protected float scale;
        protected float layerDepth;
        protected float opacity;
        protected Color tint;
        Vector2 originalPosition;

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public float Opacity
        {
            get { return opacity; }
            set { opacity = value; }
        }

        public Color Tint
        {
            get { return tint; }
            set { tint = value; }
        }

        public Vector2 OriginalPosition
        {
            get { return originalPosition; }
            set { originalPosition = value; }
        }

        #region Constructor

        public ScreenComponent(Vector2 position, float layerDepth)
        {
            this.position = position;
            originalPosition = position;
            this.layerDepth = layerDepth;
            // 0.8 is the unselected size the selection effects use as their low end.
            scale = 0.8f;
            opacity = 255;
            tint = Color.White;
        }
        #endregion

        #region Drawing

        public virtual void Draw(SpriteBatch spriteBatch)
        {
        }
        #endregion



    }
}
