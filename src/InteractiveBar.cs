/*
 * Selectable picture that also shows a gauge: Draw lays Value copies of the bar texture side by
 * side from the picture's position, then draws the picture itself.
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
    class InteractiveBar : InteractivePicture
    {
        int maxValue;
        int value;
        Texture2D bar;
        public int Value {get{return value;} set {this.value = value;}}
        public int MaxValue {get {return maxValue;}}
        public InteractiveBar(Texture2D texture, Vector2 position, Texture2D frame, Texture2D replacePicture, Vector2 origin, SelectionType selectionType, float layerDepth, int timePerFlash, Color oldColor, Color newColor, Texture2D bar) : base(texture, position, frame, replacePicture, origin, selectionType, layerDepth, timePerFlash, oldColor, newColor)
        {
            // MaxValue is how many bars fit across the picture, e.g. 200 over 20 gives 10; the
            // Value setter does not clamp to it.
            this.maxValue = texture.Width / bar.Width;
            this.bar = bar;
            this.value = 0;
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < value; i++)
            {
                // Each tint channel is scaled by opacity / 255, e.g. 255 at opacity 128 becomes
                // 128, and the tiny depth offset separates the bars from the picture's layer.
                spriteBatch.Draw(bar, new Vector2(position.X + i * bar.Width, position.Y), null, new Color((int)(tint.R * opacity / 255), (int)(tint.G * opacity / 255), (int)(tint.B * opacity / 255), (int)opacity), 0, origin, 1, SpriteEffects.None, layerDepth + (0.000001f));
            }
            base.Draw(spriteBatch);
        }
        public override void Update()
        {
            base.Update();
        }
    }
}
