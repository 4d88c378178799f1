#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace GE
{
    /// <summary>
    /// A layer of the game that the ScreenManager updates and draws: the title, the intro, the play
    /// field, a wave banner or the game-over screen. It transitions on when added and off when it
    /// exits or is covered by another screen.
    /// </summary>
    public abstract class GameScreen
    {
        bool isExiting;
        bool otherScreenHasFocus;
        float transitionPosition = 1;

        /// <summary>
        /// How long the screen takes to transition on and off; zero is an instant step.
        /// </summary>
        public TimeSpan TransitionOnTime { get; protected set; }
        public TimeSpan TransitionOffTime { get; protected set; }

        /// <summary>
        /// 0 when the screen is fully on, 1 when it is fully off.
        /// </summary>
        public float TransitionPosition
        {
            get { return transitionPosition; }
            protected set { transitionPosition = value; }
        }
        public float TransitionAlpha { get { return 1f - TransitionPosition; } }

        public ScreenState ScreenState { get; protected set; }

        /// <summary>
        /// True while the screen has the focus and is transitioning on or active, so it should
        /// react to the player.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return !otherScreenHasFocus &&
                       (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active);
            }
        }

        public ScreenManager ScreenManager { get; internal set; }
        public PlayerIndex? ControllingPlayer { get; internal set; }

        public virtual void LoadContent() { }
        public virtual void UnloadContent() { }

        /// <summary>
        /// Moves the transition on, or off while the screen is covered or exiting, and removes an
        /// exiting screen once it is fully off.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                      bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (isExiting)
            {
                ScreenState = ScreenState.TransitionOff;
                if (!UpdateTransition(gameTime, TransitionOffTime, 1))
                    ScreenManager.RemoveScreen(this);
            }
            else if (coveredByOtherScreen)
            {
                ScreenState = UpdateTransition(gameTime, TransitionOffTime, 1) ? ScreenState.TransitionOff : ScreenState.Hidden;
            }
            else
            {
                ScreenState = UpdateTransition(gameTime, TransitionOnTime, -1) ? ScreenState.TransitionOn : ScreenState.Active;
            }
        }

        /// <summary>
        /// Steps TransitionPosition toward 0 (direction -1) or 1 (direction 1); false once it is
        /// there.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float delta = 1;
            if (time != TimeSpan.Zero)
                delta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            TransitionPosition += delta * direction;

            if ((direction < 0 && TransitionPosition <= 0) || (direction > 0 && TransitionPosition >= 1))
            {
                TransitionPosition = MathHelper.Clamp(TransitionPosition, 0, 1);
                return false;
            }
            return true;
        }

        public virtual void HandleInput(InputState input) { }

        public virtual void Draw(GameTime gameTime) { }

        /// <summary>
        /// Removes the screen at once when it has no off transition, else once it has
        /// transitioned off.
        /// </summary>
        public void ExitScreen()
        {
            if (TransitionOffTime == TimeSpan.Zero)
                ScreenManager.RemoveScreen(this);
            else
                isExiting = true;
        }
    }
}
