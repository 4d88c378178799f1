/*
 * Shows an end-of-game summary with the wave, the hero's level and the play time, all fixed at
 * construction, while a looping song plays from the screen's own ContentManager. LoadContent must
 * run before UnloadContent, which unloads that manager. Pressing Space stops the music, closes
 * this screen and adds a new longroScreen.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GE.Objects;
using GE.Font;
#endregion

namespace GE
{
    class GameOverScreen : GameScreen
    {
        long wave;
        double playTime;
        Hero hero;
        Song song;
        ContentManager content;
        /// <summary>
        /// Seconds this screen has been updated; Update is the only place that writes it.
        /// </summary>
        double totalTime = 0;

        public GameOverScreen(long wave, Hero hero, double playTime)
        {
            this.wave = wave;
            this.hero = hero;
            this.playTime = playTime;
        }
        public override void LoadContent()
        {
            base.LoadContent();
            // Each screen creates its own manager, so its Unload frees only this song.
            content = new ContentManager(ScreenManager.Game.Services, "Content");
            song = content.Load<Song>("BGM/gameover");
            MediaPlayer.Play(song);
            MediaPlayer.IsRepeating = true;
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                      bool coveredByOtherScreen)
        {
            totalTime += gameTime.ElapsedGameTime.TotalSeconds;
        }

        public override void HandleInput(InputState input)
        {
            // Polls the keyboard directly instead of the passed InputState, so the screen leaves
            // on any frame Space is held down, not only on a fresh press.
            if (Keyboard.GetState().IsKeyDown(Keys.Space))
            {
                MediaPlayer.Stop(); 
                ExitScreen();
                ScreenManager.AddScreen(new longroScreen(), PlayerIndex.One);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            FreetypeFont.DrawString(spriteBatch, "게임 오버 : Wave " + wave, new Vector2(100, 100), 0, 36, Color.White);

            FreetypeFont.DrawString(spriteBatch, "용사를 레벨 " + hero.Level + "까지 키우셨습니다.", new Vector2(100, 150), 12, Color.White);

            // The cast drops the fraction, so 125.9 seconds prints as 125.
            FreetypeFont.DrawString(spriteBatch, "플레이 타임은 총 " + (long)playTime + "초 입니다.", new Vector2(100, 180), 12, Color.White);

            FreetypeFont.DrawString(spriteBatch, "다시 하려면 space키를 누르세요.", new Vector2(300, 500), 0, 12, Color.Red);
            
            spriteBatch.End();
        }
    }
}
