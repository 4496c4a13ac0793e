/*
 * Runs the game loop. It reads saved progress from isolated storage, builds four texture themes
 * plus the menu and play screens, then passes each frame's Update and Draw to whichever screen
 * GameManager.Current has started. LaunchMainMenu, StartPlay and ChooseLevel switch screens.
 * LaunchMainMenu adds the ad component, and the other two remove it. Progress is the highest
 * unlocked level index, written as one byte by SaveState and read by LoadState during Initialize,
 * before base.Initialize leads to LoadContent.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;
using Block.GameItem;
using Microsoft.Advertising.Mobile.Xna;
using System.IO.IsolatedStorage;
using System.IO;
using Block.Level;
using Block.Model;

namespace Block
{
    /// <summary>
    /// Keys into _themes; LoadContent registers a Theme for each of the four members, so
    /// SelectTheme can take any of them.
    /// </summary>
    public enum ThemeId
    {
        BathRoom,
        Paper,
        Garden,
        Iron,
    }

    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        private GraphicsDeviceManager _graphics;

        private SpriteBatch spriteBatch;

        private MainMenu _mainMenu;
        private GamePlay _gamePlay;
        /// <summary>
        /// Set to the BathRoom theme in LoadContent, so it is null until content has loaded.
        /// </summary>
        public Theme CurrentTheme;
        private Dictionary<ThemeId, Theme> _themes = new Dictionary<ThemeId, Theme>();
        /// <summary>
        /// Created once in LoadContent with depth testing on, and reapplied by RestoreDepthBuffer.
        /// </summary>
        private DepthStencilState _depthState;

        public SpriteBatch SpriteBatch { get { return spriteBatch; } }

        /// <summary>
        /// Static, shared by the constructor, LoadContent and the screen-switch methods; the same
        /// instance is added to and removed from Components as screens change.
        /// </summary>
        private static AdGameComponent adGameComponent;
        private static DrawableAd bannerAd;
        
        

        public Game1()
        {
            _graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            // Initialize must run before AdGameComponent.Current is read on the next line.
            AdGameComponent.Initialize(this, "YOUR_AD_APPLICATION_ID");
            
            adGameComponent = AdGameComponent.Current;

            // Running at 30 FPS (333333 ticks)
            TargetElapsedTime = TimeSpan.FromTicks(333333);

            // Locks the display to one landscape direction; the banner rectangle in LoadContent is
            // computed against this layout.
            _graphics.SupportedOrientations = DisplayOrientation.LandscapeRight;

            
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Runs before base.Initialize, which calls LoadContent, so the unlocked level index is
            // known before any screen is built.
            LoadState();

            base.Initialize();
        }

        /// <summary>
        /// Highest level index the player may start; persisted by SaveState and restored by
        /// LoadState.
        /// </summary>
        private int _availableLevelIndex;

        public int AvailableLevelIndex
        {
            get { return _availableLevelIndex; }
            set { _availableLevelIndex = value; }
        }


        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // SpriteBatch drawing can leave a different DepthStencilState on the device, so this
            // instance lets 3D drawing get depth testing back.
            _depthState = new DepthStencilState() { DepthBufferEnable = true };

            // Both screens are created once and reused each time they are started.
            _mainMenu = new MainMenu(this);
            _gamePlay = new GamePlay(this);

            // The four themes differ only in Ground, GroundSide and Fragile; the exit, cube,
            // button and dial textures are the same assets, which ContentManager caches by name.
            _themes.Add(ThemeId.BathRoom, new Theme
            {
                Ground = Content.Load<Texture2D>("Carreaux01"),
                GroundSide = Content.Load<Texture2D>("Brick"),
                Fragile = Content.Load<Texture2D>("Carreaux02"),
                Exit = Content.Load<Texture2D>("Exit"),
                CubeTip = Content.Load<Texture2D>("CubeCartonLogo"),
                CubeSide = Content.Load<Texture2D>("CubeCarton"),
                ButtonOnTexture = Content.Load<Texture2D>("ButtonOnTexture"),
                ButtonOffTexture = Content.Load<Texture2D>("ButtonOffTexture"),
                Cadran = Content.Load<Texture2D>("Cadran"),
            });

            _themes.Add(ThemeId.Garden, new Theme
            {
                Ground = Content.Load<Texture2D>("grass"),
                GroundSide = Content.Load<Texture2D>("grassSide"),
                Fragile = Content.Load<Texture2D>("Bois"),
                Exit = Content.Load<Texture2D>("Exit"),
                CubeTip = Content.Load<Texture2D>("CubeCartonLogo"),
                CubeSide = Content.Load<Texture2D>("CubeCarton"),
                ButtonOnTexture = Content.Load<Texture2D>("ButtonOnTexture"),
                ButtonOffTexture = Content.Load<Texture2D>("ButtonOffTexture"),
                Cadran = Content.Load<Texture2D>("Cadran"),

            });

            // Iron uses one texture for ground, sides and fragile tiles.
            _themes.Add(ThemeId.Iron, new Theme
            {
                Ground = Content.Load<Texture2D>("Fer"),
                GroundSide = Content.Load<Texture2D>("Fer"),
                Fragile = Content.Load<Texture2D>("Fer"),
                Exit = Content.Load<Texture2D>("Exit"),
                CubeTip = Content.Load<Texture2D>("CubeCartonLogo"),
                CubeSide = Content.Load<Texture2D>("CubeCarton"),
                ButtonOnTexture = Content.Load<Texture2D>("ButtonOnTexture"),
                ButtonOffTexture = Content.Load<Texture2D>("ButtonOffTexture"),
                Cadran = Content.Load<Texture2D>("Cadran"),
            });

            _themes.Add(ThemeId.Paper, new Theme
            {
                Ground = Content.Load<Texture2D>("papier"),
                GroundSide = Content.Load<Texture2D>("papier"),
                Fragile = Content.Load<Texture2D>("Ground01"),
                Exit = Content.Load<Texture2D>("Exit"),
                CubeTip = Content.Load<Texture2D>("CubeCartonLogo"),
                CubeSide = Content.Load<Texture2D>("CubeCarton"),
                ButtonOnTexture = Content.Load<Texture2D>("ButtonOnTexture"),
                ButtonOffTexture = Content.Load<Texture2D>("ButtonOffTexture"),
                Cadran = Content.Load<Texture2D>("Cadran"),
            });

            // Default theme until SelectTheme is called.
            CurrentTheme = _themes[ThemeId.BathRoom];

            MoveInfo.Initialize();


            // Banner is 480 by 80 at x 160, with its top 100 pixels above the viewport bottom,
            // leaving a 20-pixel gap underneath.
            bannerAd = adGameComponent.CreateAd("YOUR_AD_UNIT_ID", new Rectangle(160, this.GraphicsDevice.Viewport.Bounds.Height - 100, 480, 80));
        }

        public void SelectTheme(ThemeId theme)
        {
            // A value with no registered theme, such as a cast integer outside the enum, throws
            // KeyNotFoundException.
            CurrentTheme = _themes[theme];
        }
        
        protected override void BeginRun()
        {
            // Only horizontal and vertical drags are reported as gestures; taps and other gestures
            // are not enabled here.
            TouchPanel.EnabledGestures = GestureType.HorizontalDrag | GestureType.VerticalDrag;
            
            // The main menu is the first screen, started once the loop is about to run.
            LaunchMainMenu();
        }

        public void LaunchMainMenu()
        {
            // Putting the ad in Components lets base.Update and base.Draw drive the banner while
            // the menu is shown.
            Components.Add(adGameComponent);

            GameManager.Current.Start(_mainMenu);
        }

        public void StartPlay(int levelIndex)
        {
            
            // The banner is taken out of Components before gameplay, so it is neither updated nor
            // drawn during a level.
            Components.Remove(adGameComponent);

            // The level index must be set before Start so the play screen opens on that level.
            _gamePlay.LevelIndex = levelIndex;

            GameManager.Current.Start(_gamePlay);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // The active screen updates first, then base.Update updates registered components such
            // as the ad.
            GameManager.Current.Update(gameTime);

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Clearing to black first means the screen's drawing and then the components' drawing
            // land on a fresh frame.
            GraphicsDevice.Clear(Color.Black);

            GameManager.Current.Draw(gameTime);
            base.Draw(gameTime);
        }

        internal void RestoreDepthBuffer()
        {
            GraphicsDevice.DepthStencilState = _depthState;
        }

        internal void ChooseLevel()
        {
            // Unlike the reused menu and play screens, a new LevelSelector is built on each call.
            Components.Remove(adGameComponent);
            GameManager.Current.Start(new LevelSelector(this));
        }

        internal void SaveState()
        {
            IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication();
            // CreateFile replaces any earlier appState.dat, so the file only ever holds the latest
            // value.
            IsolatedStorageFileStream file = storage.CreateFile("appState.dat");

            // Only the low 8 bits survive the cast; an index of 3 is stored as the byte 3, so
            // values must stay within 0 to 255 to round-trip.
            file.WriteByte((byte)_availableLevelIndex);

            file.Close();
        }

        private void LoadState()
        {
            IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication();
            if (storage.FileExists("appState.dat"))
            {
                IsolatedStorageFileStream file = storage.OpenFile("appState.dat", FileMode.OpenOrCreate);

                // Reads back the single byte written by SaveState as the unlocked index.
                _availableLevelIndex = file.ReadByte();

                file.Close();
            }
            else
            {
                // With no save file, only level index 0 is available.
                _availableLevelIndex = 0;
            }
        }
    }
}
