/*
 * Groups the textures that give a level its look, including ground, exit, cube faces, fragile
 * tiles and both button states.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Block
{
	public class Theme
	{
		public Texture2D Cadran;
		public Texture2D Ground { get; set; }
		public Texture2D GroundSide { get; set; }
		public Texture2D Exit { get; set; }
		public Texture2D CubeTip { get; set; }
		public Texture2D CubeSide { get; set; }
		public Texture2D Fragile { get; set; }
		public Texture2D ButtonOnTexture { get; set; }
		public Texture2D ButtonOffTexture { get; set; }
	}
}
