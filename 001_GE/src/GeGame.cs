/*
 * Sets up the XNA game. It sizes the back buffer from Config, sets the content root, and registers
 * a ScreenManager with MainMenuScreen queued as its first screen. Initialize prepares the FreeType
 * font renderer and MonsterFactory before the base setup, and Draw clears to black before the
 * components draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GE
{
    public class GeGame : Game
    {
        GraphicsDeviceManager graphics;

        ScreenManager screenManager;

        public GeGame()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = Config.screenWidth;
            graphics.PreferredBackBufferHeight = Config.screenHeight;

            Content.RootDirectory = "Content";

            screenManager = new ScreenManager(this);
            // Once this is a registered component, Game runs the screen manager's per-frame work,
            // so this class's Update and Draw only clear the frame and call base.
            Components.Add(screenManager);

            screenManager.AddScreen(new MainMenuScreen(), PlayerIndex.One);
        }

        protected override void Initialize()
        {
            // Runs in Initialize rather than the constructor because the renderer needs
            // graphics.GraphicsDevice.
            GE.Font.FreetypeFont.Initialize(graphics.GraphicsDevice, "Content/Fonts/NanumGothicExtraBold.ttf");
            GE.Objects.MonsterFactory.Initialize(Content);

            base.Initialize();
        }

        protected override void LoadContent()
        {
        }

        protected override void UnloadContent()
        {

        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Clearing before base.Draw keeps the screens' drawing on top of a black background.
            graphics.GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
        }
    }
}
