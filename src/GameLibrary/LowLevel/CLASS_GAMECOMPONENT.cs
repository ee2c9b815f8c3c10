using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;



namespace GameLibrary.LowLevel
{
    /// <summary>
    /// Base for game screens. Each screen owns its content manager and shares a caller-supplied
    /// SpriteBatch. Retour reports where to go next, and derived classes must draw in Display.
    /// </summary>
    public abstract class CLASS_GAMECOMPONENT : GameComponent, System.IDisposable
    {
		//--------------------------------------------------------------
		// ATTRIBUTES                                                   |
		//--------------------------------------------------------------
        protected ContentManager m_content;
		protected SpriteBatch m_spriteBatch;
        protected GAME_RETOUR m_retour;

		//--------------------------------------------------------------
		// INTERFACE                                                    |
		//--------------------------------------------------------------

        public ContentManager Content
        {
            get { return m_content; }
        }

        public SpriteBatch SpriteBatch
        {
            get { return m_spriteBatch; }
        }

        public GAME_RETOUR Retour
        {
            get { return m_retour; }
        }

        //For local components, add the component to the Components list of the game
        public CLASS_GAMECOMPONENT(Game _game, SpriteBatch _spriteBatch)
            : base(_game)
        {
            // A separate manager rooted at "Content" per screen, so Unload in Dispose frees only
            // this screen's assets.
            m_content = new CLASS_CONTENTMANAGER(Game.Services, "Content");
            m_spriteBatch = _spriteBatch;
            // Stays AUCUN until the derived screen sets a destination.
            m_retour = GAME_RETOUR.AUCUN;
        }

        /// <summary>
        /// Also the IDisposable one, so a game disposing its components reaches it. Call at most
        /// once: after the first call m_content is null and Unload would throw.
        /// </summary>
        public virtual void Dispose()
        {
            m_content.Unload();
            m_content = null;
            // Only the reference is dropped; the batch came from the caller and is not disposed
            // here.
            m_spriteBatch = null;
            base.Dispose();
        }
    
        public override void Initialize()
        {
            // Each screen starts with a black clear colour, whatever an earlier screen set.
            CLASS_ZSORT.ClearColor = new Color(0, 0, 0);
            base.Initialize();
        }
        public abstract void Display(GameTime _gameTime);
    }//END CLASS_GAMECOMPONENT

}
