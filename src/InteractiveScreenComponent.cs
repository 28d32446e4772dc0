/*
 * Selectable screen elements that show their selection by changing scale, tint, opacity or the
 * picture drawn, advanced by one Update call per frame. The abstract base keeps the active flag
 * and a countdown of Update calls. Its Update, chosen by SelectionType, changes the scale, tint
 * and opacity fields it inherits, and each subclass's Draw reads those fields back.
 * InteractiveText and InteractivePicture draw text or a texture with the tint multiplied by
 * opacity, and InteractiveProgressBar first draws a partial-width bar and then the picture. Flash
 * timing counts Update calls, not elapsed time, so Update must run once per frame before Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Angry_Wizards
{
    /// <summary>
    /// A ScreenComponent with an option to be selected and deselected and visually react to this change
    /// Visual reaction is Color flashing
    /// </summary>
    abstract class InteractiveScreenComponent : ScreenComponent
    {
        /// <summary>
        /// Set from outside to mark the element as selected; both Update and Draw branch on it.
        /// </summary>
        protected bool active;
        /// <summary>
        /// Updates left in the current half of a flash cycle; reset to timePerFlash at the end of
        /// each half and whenever the element is inactive.
        /// </summary>
        int timeLeft;
        /// <summary>
        /// Length, in Update calls, of one half-cycle (fade out or fade in, grow or shrink); each
        /// step is the full range divided by this.
        /// </summary>
        protected int timePerFlash;
        /// <summary>
        /// Direction of the current half-cycle: for OpacityFlash true means fading out, for
        /// ScaleFlash true means growing.
        /// </summary>
        bool positiveFlash;
        protected SelectionType selectionType;
        protected Color newTint;
        protected Color oldTint;

        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        public bool PositiveFlash
        {
            get { return positiveFlash; }
            set { positiveFlash = value; }
        }

        public Color OldTint
        {
            get { return oldTint; }
            set { oldTint = value; }
        }
        #region Constructor

        /// <summary>
        /// The inherited scale starts at 0.8 and opacity at 255 from ScreenComponent, and the
        /// element starts unselected with the old tint.
        /// </summary>
        public InteractiveScreenComponent(Vector2 position, float layerDepth, int timePerFlash, Color oldColor, Color newColor, SelectionType selectionType)
            : base(position, layerDepth)
        {
            this.oldTint = oldColor;
            this.newTint = newColor;
            this.selectionType = selectionType;
            this.timePerFlash = timePerFlash;
            this.timeLeft = timePerFlash;
            this.tint = oldTint;
            this.positiveFlash = true;
        }
        #endregion

        #region Update

        /// <summary>
        /// Advances the selection effect by one frame. ChangeScale and ChangeTint just pick a value
        /// from active. The two flash modes count timeLeft down and step a value linearly, then
        /// snap it to the exact end value when a half-cycle ends, so float error does not build up.
        /// Other selection types change nothing here.
        /// </summary>
        public virtual void Update()
        {
            switch (selectionType)
            {
                // Scale 1 when selected and 0.8 otherwise, which matches the 0.8 default from
                // ScreenComponent.
                case SelectionType.ChangeScale:
                    if (active)
                        scale = 1;
                    else
                        scale = 0.8f;
                    break;
                case SelectionType.ChangeTint:
                    if (active)
                        tint = newTint;
                    else
                        tint = oldTint;
                    break;
                case SelectionType.OpacityFlash:
                    if (active)
                    {
                        timeLeft--;

                        // With timePerFlash 50 each step is 5.1, so opacity goes from 255 to 0
                        // over 50 updates and then back up over the next 50.
                        if (positiveFlash)
                            opacity -= 255f / timePerFlash;
                        else
                            opacity += 255f / timePerFlash;
                        
                        if (timeLeft <= 0)
                        {
                            timeLeft = timePerFlash;
                            positiveFlash = !positiveFlash;

                            // positiveFlash has just flipped, so this snaps to the endpoint the
                            // half-cycle has just reached: after fading out it is now false and
                            // opacity becomes 0.
                            if (positiveFlash)
                                opacity = 255;
                            else
                                opacity = 0;
                        }


                    }
                    else
                    {
                        // Deselecting restores full opacity and restarts the cycle, so the next
                        // selection begins by fading out from 255.
                        opacity = 255;
                        timeLeft = timePerFlash;
                        positiveFlash = true;
                    }
                    break;
                case SelectionType.ScaleFlash:
                    if (active)
                    {
                        timeLeft--;

                        // The range is 0.8 to 1; with timePerFlash 50 each step is 0.004. Here
                        // positiveFlash true grows the scale, the opposite of the opacity mode.
                        if (!positiveFlash)
                            scale -= (1f - 0.8f) / timePerFlash;
                        else
                            scale += (1f - 0.8f) / timePerFlash;

                        if (timeLeft <= 0)
                        {
                            timeLeft = timePerFlash;
                            positiveFlash = !positiveFlash;

                            // After growing, positiveFlash flips to false and scale snaps to 1;
                            // after shrinking it flips to true and scale snaps to 0.8.
                            if (positiveFlash)
                                scale = 0.8f;
                            else
                                scale = 1;
                        }


                    }
                    else
                    {
                        // Deselecting returns the element to the small size and a growing first
                        // half-cycle.
                        scale = 0.8f;
                        timeLeft = timePerFlash;
                        positiveFlash = true;
                    }
                    break;
            }
        }
        #endregion
        #region Draw
        /// <summary>
        /// Empty; each subclass does its own drawing.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {

        }
        #endregion
    }

    /// <summary>
    /// InteractiveScreenComponent containing texts
    /// </summary>
    class InteractiveText : InteractiveScreenComponent
    {
        string text;
        SpriteFont font;
        /// <summary>
        /// Multiplied by the inherited scale, so with the 0.8 default a textSize of 1 draws the
        /// text at 80% size.
        /// </summary>
        float textSize;
        /// <summary>
        /// When true, a black copy is drawn offset by (4,4) pixels at a depth just below the
        /// text's.
        /// </summary>
        bool shadow;

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        #region Constructor

        public InteractiveText(string text, Vector2 position, Color basicColor, Color newColor, float layerDepth, SelectionType selectionType, int timePerFlash, SpriteFont font, float textSize, bool shadow)
            : base(position, layerDepth, timePerFlash, basicColor, newColor, selectionType)
        {
            this.text = text;
            this.font = font;
            this.textSize = textSize;
            this.shadow = shadow;
        }

        /// <summary>
        /// Shorter form: flashes over 50 updates, black when unselected, yellow when ChangeTint
        /// selects it, and no shadow.
        /// </summary>
        public InteractiveText(string text, Vector2 position, SelectionType selectionType, float layerDepth, SpriteFont font, float textSize)
            : base(position, layerDepth, 50, Color.Black, Color.Yellow, selectionType)
        {
            this.text = text;
            this.font = font;
            this.textSize = textSize;
        }
        #endregion

        #region Draw

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Each color channel is multiplied by opacity/255 and alpha is set to opacity, so
            // opacity 127.5 with tint (255,200,0) gives (127,100,0,127).
            spriteBatch.DrawString(font, text, position, new Color((int)(tint.R * opacity / 255f), (int)(tint.G * opacity / 255f), (int)(tint.B * opacity / 255f), (int)opacity), 0, Vector2.Zero, scale * textSize, SpriteEffects.None, layerDepth);
            // The shadow has black channels and uses only opacity as its alpha, so it fades along
            // with the text.
            if (shadow)
                spriteBatch.DrawString(font, text, position + new Vector2(4, 4), new Color(0, 0, 0, (int)opacity), 0, Vector2.Zero, scale * textSize, SpriteEffects.None, layerDepth - 0.00001f);
        }
        #endregion
        #region Update

        /// <summary>
        /// Adds nothing to the base Update.
        /// </summary>
        public override void Update()
        {
            base.Update();
        }
        #endregion
    }

    /// <summary>
    /// InteractiveScreenComponent containing picture
    /// </summary>
    class InteractivePicture : InteractiveScreenComponent
    {
        protected Texture2D texture;
        /// <summary>
        /// Only drawn for AddFrame, centred on the texture while active.
        /// </summary>
        Texture2D frame;
        /// <summary>
        /// Drawn instead of texture while active when the selection type is ReplacePicture.
        /// </summary>
        Texture2D replacePicture;
        protected Vector2 origin;

        #region Constructor
        
        public InteractivePicture(Texture2D texture, Vector2 position, Texture2D frame, Texture2D replacePicture, Vector2 origin, SelectionType selectionType, float layerDepth, int timePerFlash, Color oldColor, Color newColor)
            : base(position, layerDepth, timePerFlash, oldColor, newColor, selectionType)
        {
            this.texture = texture;
            this.frame = frame;
            this.replacePicture = replacePicture;
            this.origin = origin;
        }
        #endregion

        #region Draw

        /// <summary>
        /// Chooses what to draw from selectionType, and every branch uses the same
        /// opacity-multiplied tint and the same origin. Only ScaleFlash and ChangeScale pass the
        /// animated scale. All other modes draw at scale 1, so a ChangeTint or OpacityFlash picture
        /// is not shrunk to the 0.8 default.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            switch (selectionType)
            {
                case SelectionType.OpacityFlash:
                case SelectionType.ChangeTint:
                    spriteBatch.Draw(texture, position, null, new Color((int)(tint.R * opacity / 255f), (int)(tint.G * opacity / 255f), (int)(tint.B * opacity / 255f), (int)opacity), 0, origin, 1f, SpriteEffects.None, layerDepth);
                    break;
                case SelectionType.ScaleFlash:
                case SelectionType.ChangeScale:
                    spriteBatch.Draw(texture, position, null, new Color((int)(tint.R * opacity / 255f), (int)(tint.G * opacity / 255f), (int)(tint.B * opacity / 255f), (int)opacity), 0, origin, scale, SpriteEffects.None, layerDepth);
                    break;
                case SelectionType.ReplacePicture:
                    if (active)
                        spriteBatch.Draw(replacePicture, position, null, new Color((int)(tint.R * opacity / 255f), (int)(tint.G * opacity / 255f), (int)(tint.B * opacity / 255f), (int)opacity), 0, origin, 1f, SpriteEffects.None, layerDepth);
                    else
                        spriteBatch.Draw(texture, position, null, new Color((int)(tint.R * opacity / 255f), (int)(tint.G * opacity / 255f), (int)(tint.B * opacity / 255f), (int)opacity), 0, origin, 1f, SpriteEffects.None, layerDepth);
                    break;
                case SelectionType.AddFrame:
                    if (active)
                    {
                        spriteBatch.Draw(texture, position, null, new Color((int)(tint.R * opacity / 255f), (int)(tint.G * opacity / 255f), (int)(tint.B * opacity / 255f), (int)opacity), 0, origin, 1f, SpriteEffects.None, layerDepth);
                        // Moves the frame left and up by half the size difference so it sits
                        // centred on the texture: a 100x50 texture in a 120x70 frame gives an
                        // offset of (10,10). Its depth is just below the texture's.
                        spriteBatch.Draw(frame, position - new Vector2(frame.Width - texture.Width, frame.Height - texture.Height) / 2, null, new Color((int)(tint.R * opacity / 255f), (int)(tint.G * opacity / 255f), (int)(tint.B * opacity / 255f), (int)opacity), 0, origin, 1f, SpriteEffects.None, layerDepth - 0.000001f);
                    }
                    else
                        spriteBatch.Draw(texture, position, null, new Color((int)(tint.R * opacity / 255f), (int)(tint.G * opacity / 255f), (int)(tint.B * opacity / 255f), (int)opacity), 0, origin, 1f, SpriteEffects.None, layerDepth);
                    break;
                // None still draws the plain texture with no selection effect.
                case SelectionType.None:
                    spriteBatch.Draw(texture, position, null, new Color((int)(tint.R * opacity / 255f), (int)(tint.G * opacity / 255f), (int)(tint.B * opacity / 255f), (int)opacity), 0, origin, 1f, SpriteEffects.None, layerDepth);
                    break;

            }

        }
        #endregion
        #region Update

        /// <summary>
        /// Adds nothing to the base Update.
        /// </summary>
        public override void Update()
        {
            base.Update();
        }
        #endregion
    }

    /// <summary>
    /// A bar that fills up given its value of progress
    /// </summary>
    class InteractiveProgressBar : InteractivePicture
    {
        /// <summary>
        /// Stretched horizontally to the fraction of the inner width given by value.
        /// </summary>
        Texture2D bar;
        /// <summary>
        /// Fill fraction that starts at 0: 0 is empty and 1 fills the texture width minus
        /// widthOffset on each side.
        /// </summary>
        float value;
        int widthOffset;

        public float Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// widthOffset is the amount of pixels between the border of picture texture and the bar texture
        /// </summary>
        #region Constructor

        public InteractiveProgressBar(Texture2D texture, Vector2 position, Texture2D frame, Texture2D replacePicture, Vector2 origin, SelectionType selectionType, float layerDepth, int timePerFlash, Color oldColor, Color newColor, Texture2D bar, int widthOffset)
            : base(texture, position, frame, replacePicture, origin, selectionType, layerDepth, timePerFlash, oldColor, newColor)
        {
            this.bar = bar;
            this.value = 0;
            this.widthOffset = widthOffset;
        }
        #endregion

        #region Draw

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The target rectangle starts widthOffset pixels into the picture and is
            // value*(texture.Width-2*widthOffset) wide: a 200-pixel texture with offset 10 and
            // value 0.5 gives a 90-pixel bar. Its height is bar.Height and its depth sits just
            // above the picture's.
            spriteBatch.Draw(bar, new Rectangle((int)(position.X + widthOffset), (int)position.Y, (int)(value * (texture.Width - widthOffset * 2)), bar.Height), null, new Color((int)(tint.R * opacity / 255f), (int)(tint.G * opacity / 255f), (int)(tint.B * opacity / 255f), (int)opacity), 0, origin, SpriteEffects.None, layerDepth + 0.0000001f);

            // The picture itself is then drawn, with its selection effect, through
            // InteractivePicture.Draw.
            base.Draw(spriteBatch);
        }
        #endregion


    }
}
