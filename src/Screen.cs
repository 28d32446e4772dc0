/*
 * Base for a full-screen page: a background, a black overlay and four lists of components, driven
 * through a small state machine on each Update. Show starts TransitionIn, which slides components
 * in from the right or fades the background or the black overlay. When that finishes the screen
 * becomes Active, and only then are interactive components updated. FadeOut runs TransitionOut,
 * after which every component goes back to its OriginalPosition at full opacity for the next Show;
 * Hide instead fades everything toward zero opacity. Draw shifts components by the current slide
 * offset only for the length of their own draw call.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace Angry_Wizards
{
    class Screen
    {
        protected const int CHANGE_SELECTION_TIME = 14;

        /// <summary>
        /// Set by Show and cleared when a TransitionOut or Hide finishes.
        /// </summary>
        bool active;
        public List<Picture> Pictures
        {
            get { return pictures; }
            set { pictures = value; }
        }

        public List<InteractivePicture> InteractivePictures
        {
            get { return interactivePictures; }
            set { interactivePictures = value; }
        }

        public List<InteractiveText> InteractiveTexts
        {
            get { return interactiveTexts; }
            set { interactiveTexts = value; }
        }

        public List<InteractiveBar> InteractiveBars
        {
            get { return interactiveBars; }
            set { interactiveBars = value; }
        }

        Transition transition;

        /// <summary>
        /// Countdown in updates for the current fade: timePerTransition on the way in,
        /// timePerTransitionOut on the way out.
        /// </summary>
        protected int transitionTimeLeft;
        int timePerTransition;

        protected Picture background;
        protected List<Picture> pictures;
        protected List<InteractivePicture> interactivePictures;
        protected List<InteractiveText> interactiveTexts;
        protected List<InteractiveBar> interactiveBars;

        protected ScreenState screenState;

        /// <summary>
        /// Horizontal pixel shift added to every component while drawing; it starts at the viewport
        /// width for SlideComponents and shrinks toward 0.
        /// </summary>
        float offset;
        Picture black;
        Transition transitionOut;
        int timePerTransitionOut;

        protected int selectedIndex;

        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        public ScreenState ScreenState
        {
            get { return screenState; }
        }

        public Transition Transition
        {
            get { return transition; }
        }

        public int TimePerTransition
        {
            get { return timePerTransition; }
        }

        public Picture Background
        {
            get { return background; }
            set { background = value; }
        }
        public int SelectedIndex
        {
            get { return selectedIndex; }
        }

        public Picture Black
        {
            get { return black; }
            set { black = value; }
        }

        public float Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        Viewport viewport;

        public Screen(Transition transition, int timePerTransition, Picture background, Viewport viewport, Texture2D black)
        {
            this.transition = transition;
            this.timePerTransition = timePerTransition;
            this.background = background;
            // The background and the black overlay are stretched over the whole viewport through
            // their Bounds.
            this.background.Bounds = new Rectangle(0, 0, viewport.Width, viewport.Height);
            this.black = new Picture(black, Vector2.Zero, 1f, 0);
            this.black.Bounds = new Rectangle(0, 0, viewport.Width, viewport.Height);
            this.viewport = viewport;

            transitionTimeLeft = timePerTransition;
            active = false;

            pictures = new List<Picture>();
            interactivePictures = new List<InteractivePicture>();
            interactiveTexts = new List<InteractiveText>();
            interactiveBars = new List<InteractiveBar>();

            // A new screen starts in TransitionIn even before Show is called.
            screenState = ScreenState.TransitionIn;

            
            // Repeats Show's set-up, so a screen updated without Show still starts off-screen or
            // transparent.
            if (transition == Transition.SlideComponents)
                offset = viewport.Width;
            else if (transition == Transition.FadeOpacity)
            {
                background.Opacity = 0;
                offset = 0;
            }
        }

        /// <summary>
        /// Runs one frame of the state machine. This base version does not read the gamepad states.
        /// </summary>
        public virtual void Update(GamePadState gamePadState, GamePadState previousGamePadState)
        {
            switch (screenState)
            {
                #region TransitionIn
                case ScreenState.TransitionIn:
                    

                    switch (transition)
                    {
                        case Transition.SlideComponents:
                            // SlideComponents ends by distance, not time. offset is multiplied by
                            // 0.95 each update, so from 1280 it takes about 158 updates to fall to
                            // 0.4, and then it snaps to 0.
                            if (offset > 0.4f)
                                UpdateTransition();
                            else
                            {
                                offset = 0;
                                screenState = ScreenState.Active;
                            }

                            break;
                        case Transition.FadeToBlack:
                        case Transition.FadeOpacity:
                            // The decrement comes first, so with timePerTransition 250 the
                            // transition step runs on 249 updates, and the 250th switches to
                            // Active and resets the counter.
                            transitionTimeLeft--;

                            if (transitionTimeLeft > 0)
                                UpdateTransition();
                            else
                            {
                                transitionTimeLeft = timePerTransition;
                                screenState = ScreenState.Active;
                            }
                            break;
                    }
                    
                    break;
                #endregion
                #region Active
                // Only the Active state runs selection effects; during transitions interactive
                // components keep their last values.
                case ScreenState.Active:
                    foreach (var interactivePicture in interactivePictures)
                    {
                        interactivePicture.Update();
                    }
                    foreach (var interactiveText in interactiveTexts)
                    {
                        interactiveText.Update();
                    }
                    foreach (var interactiveBar in interactiveBars)
                    {
                        interactiveBar.Update();
                    }
                    break;
                #endregion
                #region TransitionOut
                case ScreenState.TransitionOut:

                    
                    transitionTimeLeft--;
                    if (transitionTimeLeft > 0)
                        UpdateTransitionOut();
                    else
                    {
                        // Ending a fade-out leaves the screen inactive and back in TransitionIn
                        // with the entry length restored, so a later Show replays the entry
                        // transition.
                        active = false;
                        screenState = ScreenState.TransitionIn;
                        transitionTimeLeft = timePerTransition;

                        // Undoes any movement or opacity change made while the screen was in use,
                        // going back to each component's OriginalPosition.
                        foreach (var picture in pictures)
                        {
                            picture.Position = picture.OriginalPosition;
                            picture.Opacity = 255;
                        }
                        foreach (var picture in interactivePictures)
                        {
                            picture.Position = picture.OriginalPosition;
                            picture.Opacity = 255;
                        }
                        foreach (var picture in interactiveTexts)
                        {
                            picture.Position = picture.OriginalPosition;
                            picture.Opacity = 255;
                        }
                        foreach (var picture in interactiveBars)
                        {
                            picture.Position = picture.OriginalPosition;
                            picture.Opacity = 255;
                        }
                    }
                    break;
                #endregion
                #region Hide
                case ScreenState.Hiding:
                    // Each update takes 255/timePerTransition opacity off the background and every
                    // component, and stops once the background's opacity reaches 0 or below.
                    if (background.Opacity > 0)
                    {
                        background.Opacity -= 255f / timePerTransition;

                        foreach (var picture in pictures)
                        {
                            picture.Opacity -= 255f / timePerTransition;
                        }
                        foreach (var picture in interactivePictures)
                        {
                            picture.Opacity -= 255f / timePerTransition;
                        }
                        foreach (var picture in interactiveTexts)
                        {
                            picture.Opacity -= 255f / timePerTransition;
                        }
                        foreach (var picture in interactiveBars)
                        {
                            picture.Opacity -= 255f / timePerTransition;
                        }
                    }
                    else
                    {
                        // Once hidden, the screen is marked inactive and all opacities go back to
                        // 255; screenState is not changed here and stays Hiding.
                        active = false;
                        background.Opacity = 255;


                        foreach (var picture in pictures)
                        {
                            picture.Opacity = 255;
                        }
                        foreach (var picture in interactivePictures)
                        {
                            picture.Opacity = 255;
                        }
                        foreach (var picture in interactiveTexts)
                        {
                            picture.Opacity = 255;
                        }
                        foreach (var picture in interactiveBars)
                        {
                            picture.Opacity = 255;
                        }

                    }
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Calls are made in this order: background, black overlay, interactive pictures, pictures,
        /// texts, bars. Actual layering also depends on each layerDepth and on the SpriteBatch sort
        /// mode the caller uses.
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch)
        {
            background.Draw(spriteBatch);
            black.Draw(spriteBatch);
            foreach (var interactivePicture in interactivePictures)
            {
                // Components are drawn while Active or entering, or at all times when the entry
                // transition is None or SlideComponents, so with fade transitions they disappear
                // during TransitionOut and Hiding. The test reads the entry transition, not the
                // one passed to FadeOut.
                if (screenState == ScreenState.Active || screenState == ScreenState.TransitionIn
                    || transition == Transition.None
                    || transition == Transition.SlideComponents)
                {
                    // The offset is added and then taken off again, so Position stays unshifted
                    // between frames and Update logic never sees the slide.
                    interactivePicture.Position += new Vector2(offset, 0);
                    interactivePicture.Draw(spriteBatch);
                    interactivePicture.Position -= new Vector2(offset, 0);
                }
            }
            foreach (var picture in pictures)
            {
                if (screenState == ScreenState.Active || screenState == ScreenState.TransitionIn
                    || transition == Transition.None
                    || transition == Transition.SlideComponents)
                {
                    picture.Position += new Vector2(offset, 0);
                    picture.Draw(spriteBatch);
                    picture.Position -= new Vector2(offset, 0);
                }
            }
            foreach (var interactiveText in interactiveTexts)
            {
                if (screenState == ScreenState.Active || screenState == ScreenState.TransitionIn
                    || transition == Transition.None
                    || transition == Transition.SlideComponents)
                {
                    interactiveText.Position += new Vector2(offset, 0);
                    interactiveText.Draw(spriteBatch);
                    interactiveText.Position -= new Vector2(offset, 0);
                }
            }
            foreach (var interactiveBar in interactiveBars)
            {
                if (screenState == ScreenState.Active || screenState == ScreenState.TransitionIn
                    || transition == Transition.None
                    || transition == Transition.SlideComponents)
                {
                    interactiveBar.Position += new Vector2(offset, 0);
                    interactiveBar.Draw(spriteBatch);
                    interactiveBar.Position -= new Vector2(offset, 0);
                }
            }
        }

        /// <summary>
        /// Restarts the entry transition. SlideComponents puts components one viewport width to the
        /// right, FadeOpacity makes the background transparent, and FadeToBlack makes the black
        /// overlay fully opaque so UpdateTransition can thin it.
        /// </summary>
        public virtual void Show()
        {
            active = true;
            screenState = ScreenState.TransitionIn;
            

            if (transition == Transition.SlideComponents)
                offset = viewport.Width;
            else if (transition == Transition.FadeOpacity)
            {
                background.Opacity = 0;
                offset = 0;
            }
            else if (transition == Transition.FadeToBlack)
                black.Opacity = 255;
        }

        /// <summary>
        /// Only changes the state; later Update calls do the fading.
        /// </summary>
        public virtual void Hide()
        {
            screenState = ScreenState.Hiding;
        }

        /// <summary>
        /// The exit transition can differ from the entry one, and its length replaces the countdown
        /// until the fade-out ends.
        /// </summary>
        public virtual void FadeOut(Transition transitionType, int timePerTransitionOut)
        {
            transitionOut = transitionType;
            this.timePerTransitionOut = timePerTransitionOut;
            transitionTimeLeft = timePerTransitionOut;
            screenState = ScreenState.TransitionOut;
        }

        /// <summary>
        /// One entry step: SlideComponents shrinks the offset by 5%, FadeOpacity adds
        /// 255/timePerTransition to the background's opacity, and FadeToBlack takes the same amount
        /// off the overlay.
        /// </summary>
        private void UpdateTransition()
        {
            switch (transition)
            {
                case Transition.SlideComponents:
                    offset *= 0.95f;
                    break;
                case Transition.FadeOpacity:
                    background.Opacity += 255f / timePerTransition;
                    break;
                case Transition.FadeToBlack:
                    black.Opacity -= 255 / (float)timePerTransition;
                    break;
            }
        }

        private void UpdateTransitionOut()
        {
            switch (transitionOut)
            {
                case Transition.FadeToBlack:
                    // Darkens the overlay over timePerTransitionOut updates, the reverse of the
                    // entry fade.
                    black.Opacity += 255f / timePerTransitionOut;
                    break;
                case Transition.SlideComponents:
                    // Works out to offset = 2.05*offset - 0.00105. Starting from 0 this goes
                    // negative and about doubles each update, so components speed off to the left.
                    // The 0.001 term is what starts the motion when offset is exactly 0.
                    offset -= (1.05f) * -(offset - 0.001f);
                    break;
                // None leaves everything in place until the countdown ends.
                case Transition.None:
                    break;
            }
        }
    }
}
