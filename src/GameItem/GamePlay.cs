/*
 * Runs the level-playing screen. OnStart starts the accelerometer, builds an Engine around the
 * shared camera, subscribes to its completed and failed events, loads the level at _levelIndex and
 * switches the camera to the engine's follow view. Each Update handles Back, refreshes the follow
 * view, turns touches or tilt into cube moves, advances the engine and moves on when the level is
 * done. Draw renders the engine scene and then the buttons on top. OnStop unsubscribes and drops
 * the engine, so OnStart must run before Update or Draw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Phone.Shell;
using Block.Model;
using Block.Level;

namespace Block.GameItem
{
	public class GamePlay : GameItemBase
	{
		/// <summary>
		/// Null before OnStart and after OnStop.
		/// </summary>
		private Engine _engine;
		/// <summary>
		/// Index into Level.Levels; set it before OnStart picks the level to load.
		/// </summary>
		private int _levelIndex;
		public int LevelIndex
		{
			get { return _levelIndex; }
			set { _levelIndex = value; }
		}
		private Queue<MoveDirection> _moves = new Queue<MoveDirection>();
		Microsoft.Devices.Sensors.Accelerometer _accelerometer;
		private Block.Model.FollowCube _followView;
		private Camera _camera = new Camera();
		private bool _isScreenSaverDisabled = false;
		private TimeSpan _disableScreenSaverTime = TimeSpan.Zero;
		private Block.Model.OrbitViewMode _orbitView = new OrbitViewMode();
		private Block.Model.ViewMode _currentViewMode;
		/// <summary>
		/// View angle in radians, starting at π/8 and changed by π/2 per rotate tap; it rotates
		/// both camera views and the input direction.
		/// </summary>
		private float _orientationView = MathHelper.Pi / 8;
		private Button _btnRotateLeft;
		private Button _btnRotateRight;
		private Button _btnUp;
		private Button _btnDown;
		private Button _btnRight;
		private Button _btnLeft;
		private Button _btnCamera;
		/// <summary>
		/// True draws the arrow pad and reads it; false takes the direction from the accelerometer
		/// instead.
		/// </summary>
		private bool _useKeys = true;

		/// <summary>
		/// Both rotate buttons sit at fixed x positions, and the arrow pad is a cross: Down at the
		/// screen centre at y 430, Up 55 px above it, Left and Right 55 px to either side.
		/// </summary>
		public GamePlay(Game1 game)
			: base(game)
		{
			_btnRotateLeft = new Button(game.SpriteBatch, game.Content.Load<Texture2D>("btnRotateLeft"), new Vector2(60, 430));
			_btnRotateRight = new Button(game.SpriteBatch, game.Content.Load<Texture2D>("btnRotateRight"), new Vector2(740, 430));
			Vector2 center = new Vector2(game.GraphicsDevice.Viewport.Width / 2, 430);
			_btnLeft = new Button(game.SpriteBatch, game.Content.Load<Texture2D>("btnLeft"), center + new Vector2(-55, 0));
			_btnUp = new Button(game.SpriteBatch, game.Content.Load<Texture2D>("btnUp"), center + new Vector2(0, -55));
			_btnDown = new Button(game.SpriteBatch, game.Content.Load<Texture2D>("btndown"), center + new Vector2(0, 0));
			_btnRight = new Button(game.SpriteBatch, game.Content.Load<Texture2D>("btnRight"), center + new Vector2(55, 0));
			_btnCamera = new Button(game.SpriteBatch, game.Content.Load<Texture2D>("btnCamera"), new Vector2(55, 55));

			_accelerometer = new Microsoft.Devices.Sensors.Accelerometer();
			_accelerometer.ReadingChanged += new EventHandler<Microsoft.Devices.Sensors.AccelerometerReadingEventArgs>(AccelerometerHelper.PositionChanged);

		}

		/// <summary>
		/// Takes effect only after more than 500 ms on the shared timer; it then resets the timer.
		/// </summary>
		private void DisableScreenSaver()
		{
			if (!_isScreenSaverDisabled && _disableScreenSaverTime.TotalMilliseconds > 500d)
			{
				_isScreenSaverDisabled = true;
				_disableScreenSaverTime = TimeSpan.Zero;
				Microsoft.Phone.Shell.PhoneApplicationService.Current.UserIdleDetectionMode = Microsoft.Phone.Shell.IdleDetectionMode.Disabled;
			}
		}

		/// <summary>
		/// Called every frame, so about 500 ms after a move turns idle detection off, the next
		/// Update turns it back on unless the timer was reset.
		/// </summary>
		private void EnableScreenSaver()
		{
			if (_isScreenSaverDisabled && _disableScreenSaverTime.TotalMilliseconds > 500d)
			{
				Microsoft.Phone.Shell.PhoneApplicationService.Current.UserIdleDetectionMode = Microsoft.Phone.Shell.IdleDetectionMode.Enabled;
				_isScreenSaverDisabled = false;
				_disableScreenSaverTime = TimeSpan.Zero;
			}

		}

		/// <summary>
		/// The camera gets the orbit view before the engine is built and the level loaded, and only
		/// then switches to the follow view the engine creates.
		/// </summary>
		public override void OnStart()
		{
			_accelerometer.Start();

			_camera.SetViewMode(_orbitView);

			_engine = new Engine(Game, _camera);
			_engine.LevelCompleted += new EventHandler(_engine_LevelCompleted);
			_engine.LevelFailed += new EventHandler(_engine_LevelFailed);
			LoadLevel(Level.Level.Levels[_levelIndex]);

			_followView = _engine.CreateFollowView();
			_currentViewMode = _followView;
			_camera.SetViewMode(_currentViewMode);

			base.OnStart();
		}



		void _engine_LevelFailed(object sender, EventArgs e)
		{
			_engine.ResetLevel();
		}

		void _engine_LevelCompleted(object sender, EventArgs e)
		{
			GotoNextLevel();
		}

		/// <summary>
		/// The orientation reset lasts only until the next ReadInput, which copies _orientationView
		/// into the orbit view.
		/// </summary>
		private void LoadLevel(Level.Level level)
		{
			_engine.Run(level);
			_orbitView.Distance = level.CameraDistance;
			_orbitView.OrientationAngle = 0;
		}

		/// <summary>
		/// Removing a new delegate instance works because delegates compare equal by target and
		/// method.
		/// </summary>
		public override void OnStop()
		{
			if (_engine != null)
			{
				_engine.LevelCompleted -= new EventHandler(_engine_LevelCompleted);
				_engine.LevelFailed -= new EventHandler(_engine_LevelFailed);

			}
			_accelerometer.Stop();
			_engine = null;
			base.OnStop();
		}

		
        public override void Draw(GameTime gameTime)
        {
            _engine.Render();
            // render buttons
            Game.SpriteBatch.Begin();
            _btnRotateLeft.Draw();
            _btnRotateRight.Draw();
            _btnCamera.Draw();

            if (_useKeys)
            {
                _btnUp.Draw();
                _btnDown.Draw();
                _btnLeft.Draw();
                _btnRight.Draw();
            }

            Game.SpriteBatch.End();
            // SpriteBatch changes the device's depth state, so it is restored after End for the
            // next engine render.
            Game.RestoreDepthBuffer();

        }

        public override void Update(GameTime gameTime)
        {
            //Test the back button
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                Game.LaunchMainMenu();
                // Returning here skips the engine update for this frame.
                return;
            }

			_followView.Refresh();

			
			ReadInput();
			
			// One timer is shared by both screen-saver methods and grows by each frame's elapsed
			// time.
			_disableScreenSaverTime += gameTime.ElapsedGameTime;
			
			_engine.Update(gameTime);
			
			EnableScreenSaver();
			
			// A Done state also leads to the next level, besides the LevelCompleted event.
			if (_engine.State == EngineState.Done)
			{
				GotoNextLevel();
			}
		}

		/// <summary>
		/// Records and saves a new highest level before wrapping, so with 10 levels, finishing
		/// index 9 stores 10 and then reloads level 0.
		/// </summary>
		private void GotoNextLevel()
		{
			_levelIndex++;
			if (_levelIndex > Game.AvailableLevelIndex)
			{
				Game.AvailableLevelIndex = _levelIndex;
				Game.SaveState();
			}
			if (_levelIndex >= Level.Level.Levels.Length)
			{
				_levelIndex = 0;
			}
			LoadLevel(Level.Level.Levels[_levelIndex]);
		}

		/// <summary>
		/// Only Pressed touches toggle the camera or rotate, so a held finger fires once. Moved
		/// touches on the pad set a direction, and the last one wins. Example: at π/8, Down gives
		/// (1,0) → (0.92,0.38), so only Front passes the 0.4 threshold. After one right rotation,
		/// at 5π/8, it gives (-0.38,0.92), so only Right passes.
		/// </summary>
		private void ReadInput()
		{
			TouchCollection touches = TouchPanel.GetState();
			Viewport viewport = Game.GraphicsDevice.Viewport;
			Vector2 direction = Vector2.Zero;
			foreach (TouchLocation lt in touches)
			{
				if (lt.State == TouchLocationState.Pressed)
				{
					if (_btnCamera.HitTest(lt.Position))
					{
						if (_currentViewMode == _orbitView)
						{
							_currentViewMode = _followView;
						}
						else
						{
							_currentViewMode = _orbitView;
						}
						_camera.SetViewMode(_currentViewMode);
					}
					if (_btnRotateLeft.HitTest(lt.Position))
					{
						_orientationView -= MathHelper.PiOver2;
					}
					if (_btnRotateRight.HitTest(lt.Position))
					{
						_orientationView += MathHelper.PiOver2;
					}
				}

				if (lt.State == TouchLocationState.Moved)
				{
					if (_btnDown.HitTest(lt.Position))
					{
						direction = new Vector2(1, 0);
					}
					else if (_btnUp.HitTest(lt.Position))
					{
						direction = new Vector2(-1, 0);
					}
					else if (_btnRight.HitTest(lt.Position))
					{
						direction = new Vector2(0, 1);
					}
					else if (_btnLeft.HitTest(lt.Position))
					{
						direction = new Vector2(0, -1);
					}						
				}
			}
			if (!_useKeys)
			{
				// Tilt replaces any touch direction.
				direction = new Vector2(AccelerometerHelper.Acceleration.X, AccelerometerHelper.Acceleration.Y);
			}

			direction = Vector2.Transform(direction, Matrix.CreateRotationZ(_orientationView));

			// Each axis is tested on its own, so a diagonal tilt can trigger two moves in one
			// frame.
			if (direction.Y > 0.4f)
			{
				_engine.MoveCube(MoveDirection.Right);
				DisableScreenSaver();
			}

			if (direction.Y < -0.4f)
			{
				_engine.MoveCube(MoveDirection.Left);
				DisableScreenSaver();
			}


			if (direction.X > 0.4f)
			{
				_engine.MoveCube(MoveDirection.Front);
				DisableScreenSaver();
			}


			if (direction.X < -0.4f)
			{
				_engine.MoveCube(MoveDirection.Back);
				DisableScreenSaver();
			}
			// Both views get the angle so switching cameras keeps the same orientation.
			_orbitView.OrientationAngle = _orientationView;
			_followView.OrientationAngle = _orientationView;
		}

		

	}
}
