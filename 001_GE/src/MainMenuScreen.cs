/*
 * Shows the title screen, made of tilted title lines, unrotated credit lines and a prompt, while a
 * looping song plays from the screen's own ContentManager. Update does nothing, so the screen only
 * draws and waits for input. Pressing Space stops the music, closes this screen and adds a new
 * longroScreen, the same step that GameOverScreen takes.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GE.Font;
#endregion

namespace GE
{
    public class MainMenuScreen : GameScreen
    {
        Song song;
        ContentManager content;

        #region Initialization
        public MainMenuScreen()
        {

        }
        #endregion

        #region Update and Draw

        public override void LoadContent()
        {
            base.LoadContent();
            // Its own manager lets UnloadContent free just this song. LoadContent must have run
            // first, or UnloadContent has no manager to unload.
            content = new ContentManager(ScreenManager.Game.Services, "Content");
            song = content.Load<Song>("BGM/Castle-Awkwarding");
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
        }

        public override void HandleInput(InputState input)
        {
            // Reads the keyboard directly and reacts to Space being held, not released, so it
            // fires on the first frame the key is down.
            if (Keyboard.GetState().IsKeyDown(Keys.Space))
            {
                MediaPlayer.Stop(); 
                ExitScreen();
                ScreenManager.AddScreen(new longroScreen(), PlayerIndex.One);
            }
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // The third argument is the angle in radians that the text is turned by; the credits
            // use 0 and the title texts use -0.03.
            FreetypeFont.DrawString(spriteBatch, "마왕의 성", new Vector2(150, 200), -0.03f, 64, Color.CadetBlue);
            FreetypeFont.DrawString(spriteBatch, "본격 용사를 키워서 잡아먹는 텍스트 라인 디펜스 게임", new Vector2(150, 240), -0.03f,16, Color.White);
            FreetypeFont.DrawString(spriteBatch, "왠지 디자인이 조금 pt같기는 하지만 뭐, 상관 없어!", new Vector2(200, 260), -0.03f, 12, Color.White);
            FreetypeFont.DrawString(spriteBatch, "힘들게 글자를 기울이는 기능을 만들어서 보여주고 싶은데, 뭔가 이상하게 만들어져서 안티앨리어싱이 안 들어가기는 하지만 어쨌든 더 상관 없어!", new Vector2(100, 280), -0.03f, 8, Color.White);
            
            // The credit lines sit at x 500 and are spaced 20 units apart down the screen.
            FreetypeFont.DrawString(spriteBatch, "프로그래밍: 홍가온", new Vector2(500,350), 0, 12, Color.White);
            FreetypeFont.DrawString(spriteBatch, "기획: 이도윤", new Vector2(500, 370), 0, 12, Color.White);
            FreetypeFont.DrawString(spriteBatch, "잡일: 최서진", new Vector2(500, 390), 0, 12, Color.White);
            FreetypeFont.DrawString(spriteBatch, "Thanks to: Tester-01, @sample_user", new Vector2(500, 410), 0, 12, Color.White);


            // The prompt is drawn in red at the same spot as on the game over screen.
            FreetypeFont.DrawString(spriteBatch, "계속하려면 space키를 누르세요.", new Vector2(300, 500), 0, 12, Color.Red);
            
            spriteBatch.End();
        }

        #endregion
    }
}
