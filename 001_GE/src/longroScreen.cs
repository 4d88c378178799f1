/*
 * Plays a short intro of three timed text lines, then moves into play. Update adds up the elapsed
 * time. Draw passes that time to each TimeText, which decides whether its line is hidden, fading
 * in, fully shown or fading out. On leaving, the screen queues a GameplayScreen and an opening
 * WaveScreen.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GE
{
    class longroScreen : GameScreen
    {
        /// <summary>
        /// Read by Draw and compared against each TimeText's window.
        /// </summary>
        double time;
        // The Space press that left the previous screen is still down; only a new press skips.
        bool spaceHeld = true;
        List<TimeText> textList = new List<TimeText>();

        public longroScreen()
        {
            // The window runs from 0 to 1 s, then fades out until 1.5 s. Because startTime is 0,
            // the fade-in range would fall before 0, so it never shows.
            textList.Add(new TimeText("어느 세상에 마왕이 살고 있었습니다.", 16, new Vector2(100, 100), Color.White, 0, 0, 1f, 0.5f));
            textList.Add(new TimeText("마왕의 성에는 돈이고 공주고 아무것도 없었지만,", 16, new Vector2(100, 130), Color.White, 0, 0.5f, 1.5f, 0.5f));
            // Fades in from 0.5 to 1 s, stays from 1 to 2 s and fades out by 2.5 s, which matches
            // the exit time in Update.
            textList.Add(new TimeText("공명심에 눈이 먼 용사들은 이따금 마왕을 찾아와 귀찮게 굴고는 했습니다.", 16, new Vector2(100, 160), Color.White, 0, 1f, 2f, 0.5f));
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Elapsed seconds since the screen was created. Draw passes this to every TimeText. The
            // screen leaves once the last line has faded out at 2.5 s, or on Space.
            time += gameTime.ElapsedGameTime.TotalSeconds;
            if (time > 2.5 || (!spaceHeld && Keyboard.GetState().IsKeyDown(Keys.Space)))
            {
                ExitScreen();
                ScreenManager.AddScreen(new GameplayScreen(), PlayerIndex.One);
                // Added second with wave 0 and no hero, so it takes the start-title branch and
                // shows the first tutorial hint.
                ScreenManager.AddScreen(new WaveScreen(0, null), PlayerIndex.One);
            }
            // Sampled after the check, so the next update compares against this frame's key state.
            // A press counts only on a frame after Space was seen up.
            spaceHeld = Keyboard.GetState().IsKeyDown(Keys.Space);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            foreach (var text in textList)
            {
                text.Draw(spriteBatch, time);
            }
            spriteBatch.End();
        }
    }

    /// <summary>
    /// One line of text with a visible window [startTime, endTime] in seconds, plus a linear fade
    /// of fadeTime seconds on each side.
    /// </summary>
    class TimeText
    {
        public float startTime, endTime, fadeTime, theta;
        public int size;
        public string text;

        public Color color;

        public Vector2 pos;

        public TimeText(string text, int size, Vector2 pos, Color color, float theta, float startTime, float endTime, float fadeTime)
        {
            this.text = text;
            this.size = size;
            this.pos = pos;
            this.color = color;
            this.theta = theta;
            this.startTime = startTime;
            this.endTime = endTime;
            this.fadeTime = fadeTime;
        }

        public void Draw(SpriteBatch spriteBatch, double time)
        {
            // The comparisons are strict, so at exactly startTime or endTime none of the branches
            // draws. With fadeTime 0 both fade ranges are empty, and the divisions below are never
            // reached.
            if (time > startTime && time < endTime)
            {
                Font.FreetypeFont.DrawString(spriteBatch, text, pos, theta, size, color);
            }
            else if (time < startTime && time > startTime - fadeTime)
            {
                // Alpha rises from 0 across the fade-in. For startTime 1, fadeTime 0.5 and time
                // 0.75, (0.75 - 0.5) / 0.5 = 0.5, so 255 * 0.5 = 127.5, which truncates to byte
                // 127.
                Font.FreetypeFont.DrawString(spriteBatch, text, pos, theta, size,
                    new Color(color.R, color.G, color.B, (byte)(color.A * (time - (startTime - fadeTime)) / fadeTime)));
            }
            else if (time > endTime && time < endTime + fadeTime)
            {
                // This mirrors the fade-in. For endTime 2, fadeTime 0.5 and time 2.25, (2.5 -
                // 2.25) / 0.5 = 0.5, giving the same alpha of 127.
                Font.FreetypeFont.DrawString(spriteBatch, text, pos, theta, size,
                    new Color(color.R, color.G, color.B, (byte)(color.A * (endTime + fadeTime - time) / fadeTime)));
            }
        }
    }
}
