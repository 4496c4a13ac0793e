/*
 * Keeps the one active screen and passes Update and Draw to it. Start stops the previous item
 * before starting the new one. Passing null only stops the current item and leaves later calls
 * idle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Block
{
	public class GameManager
	{
		public static readonly GameManager Current = new GameManager();
		GameItem.GameItemBase _currentItem;

		public void Start(GameItem.GameItemBase item)
		{
			if (_currentItem != null)
			{
				_currentItem.OnStop();
			}
			_currentItem = item;
			if (_currentItem != null)
			{
				_currentItem.OnStart();
			}
		}

		internal void Update(GameTime gameTime)
		{
			if (_currentItem == null)
			{
				return;
			}
			_currentItem.Update(gameTime);
		}

		internal void Draw(GameTime gameTime)
		{
			if (_currentItem == null)
			{
				return;
			}
			_currentItem.Draw(gameTime);
		}
	}
}
