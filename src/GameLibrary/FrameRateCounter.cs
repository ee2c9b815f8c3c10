/*
 * Shows frames per second as white text at (10,10). Draw counts frames, and Update turns that
 * count into the displayed rate once per second of game time. LoadContent must run before Draw,
 * because Draw uses the sprite batch and font it creates.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Text;
using Microsoft.Xna.Framework.Content;

namespace GameLibrary
{
    public class FrameRateCounter : DrawableGameComponent
    {
        #region Attributes

        ContentManager content;
        SpriteBatch spriteBatch;
        SpriteFont spriteFont;
        int frameRate = 0;
        int frameCounter = 0;
        TimeSpan elapsedTime = TimeSpan.Zero;
        StringBuilder str;

        #endregion


        #region Initialization

        public FrameRateCounter(Game game)
            : base(game)
        {
            content = new ContentManager(game.Services, "Content");
            // The second constructor argument is a capacity, not a format value; Draw clears and
            // rewrites the text each frame.
            str = new StringBuilder("fps: {0}", frameRate);
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            spriteFont = content.Load<SpriteFont>("Fonts/Font");
        }

        protected override void UnloadContent()
        {
            content.Unload();
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime;

            // Subtracting one second keeps the leftover, so with 1.016 s elapsed the next window
            // starts at 0.016 s.
            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }
        }


        public override void Draw(GameTime gameTime)
        {
            frameCounter++;

            // Reusing one builder avoids making a new string every frame.
            str.Remove(0, str.Length);
            str.AppendFormat("fps: {0}", frameRate);

            spriteBatch.Begin();
            spriteBatch.DrawString(spriteFont, str, new Vector2(10, 10), Color.White);
            spriteBatch.End();
        }

        #endregion
    }
}
