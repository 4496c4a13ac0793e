/*
 * Holds a fixed table of twelve roll states: for each of Left, Right, Front and Back there is a
 * Down, an Up and a Lat entry. The static fields are created empty at class load, and Initialize
 * fills in their vectors and links, so it must run before any entry is read. Each entry links to
 * the entry reached by the next move in each direction, forming a state graph walked one move at a
 * time. Left and Right entries set only column deltas, while Front and Back entries set only row
 * deltas, leaving the others at 0.
 */
using Microsoft.Xna.Framework;

namespace Block.Model
{
	public class MoveInfo
	{
		public static MoveInfo DownLeft = new MoveInfo();
		public static MoveInfo DownRight = new MoveInfo();
		public static MoveInfo DownFront = new MoveInfo();
		public static MoveInfo DownBack = new MoveInfo();
		public static MoveInfo UpLeft = new MoveInfo();
		public static MoveInfo UpRight = new MoveInfo();
		public static MoveInfo UpFront = new MoveInfo();
		public static MoveInfo UpBack = new MoveInfo();
		public static MoveInfo LatLeft = new MoveInfo();
		public static MoveInfo LatRight = new MoveInfo();
		public static MoveInfo LatFront = new MoveInfo();
		public static MoveInfo LatBack = new MoveInfo();


		/// <summary>
		/// Links may point to entries filled in later in this method, because all twelve objects
		/// already exist.
		/// </summary>
		public static void Initialize()
		{
			#region Down Left
			DownLeft.Side = new Vector3(0.5f, 1, 0);
			DownLeft.Rotation = new Vector3(0, 0, 1);
			// DeltaPosition moves ±1.5 along the roll axis for Down and Up entries and ±1 for Lat
			// entries; Y is -0.5 for Down, +0.5 for Up and 0 for Lat.
			DownLeft.DeltaPosition = new Vector3(-1.5f, -0.5f, 0);
			// From a Down entry, a left or right move leads to an Up entry, and a front or back
			// move leads to a Lat entry.
			DownLeft.LeftMove = UpLeft;
			DownLeft.RightMove = UpRight;
			DownLeft.FrontMove = LatFront;
			DownLeft.BackMove = LatBack;
			// Left entries use negative column deltas and Right entries positive ones; Down and Up
			// swap the order of the two values.
			DownLeft.DeltaCol1 = -2;
			DownLeft.DeltaCol2 = -1;
			#endregion


			#region Lat Left
			LatLeft.Side = new Vector3(0.5f, 0.5f, 0);
			LatLeft.Rotation = new Vector3(0, 0, 1);
			LatLeft.DeltaPosition = new Vector3(-1, 0, 0);
			// Moving again along the same line keeps a Lat state; a move across it leads to an Up
			// entry.
			LatLeft.LeftMove = LatLeft;
			LatLeft.RightMove = LatRight;
			LatLeft.FrontMove = UpFront;
			LatLeft.BackMove = UpBack;
			LatLeft.DeltaCol1 = -1;
			LatLeft.DeltaCol2 = -1;
			#endregion

			#region Up Left
			UpLeft.Side = new Vector3(1, 0.5f, 0);
			UpLeft.Rotation = new Vector3(0, 0, 1);
			UpLeft.DeltaPosition = new Vector3(-1.5f, 0.5f, 0);
			// Up entries lead to Down entries for every direction, so repeated left moves
			// alternate DownLeft and UpLeft.
			UpLeft.LeftMove = DownLeft;
			UpLeft.RightMove = DownRight;
			UpLeft.BackMove = DownBack;
			UpLeft.FrontMove = DownFront;
			UpLeft.DeltaCol1 = -1;
			UpLeft.DeltaCol2 = -2;
			#endregion

			#region Down Right
			DownRight.Side = new Vector3(-0.5f, 1, 0);
			DownRight.Rotation = new Vector3(0, 0, -1);
			DownRight.DeltaPosition = new Vector3(1.5f, -0.5f, 0);
			DownRight.LeftMove = UpLeft;
			DownRight.RightMove = UpRight;
			DownRight.FrontMove = LatFront;
			DownRight.BackMove = LatBack;
			DownRight.DeltaCol1 = 1;
			DownRight.DeltaCol2 = 2;
			#endregion


			#region Lat RIght
			LatRight.Side = new Vector3(-0.5f, 0.5f, 0);
			LatRight.Rotation = new Vector3(0, 0, -1);
			LatRight.DeltaPosition = new Vector3(1, 0, 0);
			LatRight.LeftMove = LatLeft;
			LatRight.RightMove = LatRight;
			LatRight.FrontMove = UpFront;
			LatRight.BackMove = UpBack;
			LatRight.DeltaCol1 = 1;
			LatRight.DeltaCol2 = 1;
			#endregion

			#region Up Right
			UpRight.Side = new Vector3(-1, 0.5f, 0);
			UpRight.Rotation = new Vector3(0, 0, -1);
			UpRight.DeltaPosition = new Vector3(1.5f, 0.5f, 0);
			UpRight.LeftMove = DownLeft;
			UpRight.RightMove = DownRight;
			UpRight.BackMove = DownBack;
			UpRight.FrontMove = DownFront;
			UpRight.DeltaCol1 = 2;
			UpRight.DeltaCol2 = 1;
			#endregion
			#region Down Front
			// Front entries set positive row deltas and Back entries negative ones.
			DownFront.Side = new Vector3(0f, 1f, -0.5f);
			DownFront.Rotation = new Vector3(1, 0, 0);
			DownFront.DeltaPosition = new Vector3(0f, -0.5f, 1.5f);
			DownFront.FrontMove = UpFront;
			DownFront.BackMove = UpBack;
			DownFront.LeftMove = LatLeft;
			DownFront.RightMove = LatRight;
			DownFront.DeltaRow1 = 1;
			DownFront.DeltaRow2 = 2;
			#endregion
			#region UP Front
			UpFront.Side = new Vector3(0f, 0.5f, -1f);
			UpFront.Rotation = new Vector3(1, 0, 0);
			UpFront.DeltaPosition = new Vector3(0f, 0.5f, 1.5f);
			UpFront.FrontMove = DownFront;
			UpFront.BackMove = DownBack;
			UpFront.LeftMove = DownLeft;
			UpFront.RightMove = DownRight;
			UpFront.DeltaRow1 = 2;
			UpFront.DeltaRow2 = 1;
			#endregion
			#region Lat Front
			LatFront.Side = new Vector3(0f, 0.5f, -0.5f);
			LatFront.Rotation = new Vector3(1, 0, 0);
			LatFront.DeltaPosition = new Vector3(0f, 0f, 1f);
			LatFront.FrontMove = LatFront;
			LatFront.BackMove = LatBack;
			LatFront.LeftMove = UpLeft;
			LatFront.RightMove = UpRight;
			LatFront.DeltaRow1 = 1;
			LatFront.DeltaRow2 = 1;
			#endregion

			#region Down Back

			DownBack.Side = new Vector3(0, 1, 0.5f);
			DownBack.Rotation = new Vector3(-1, 0, 0);
			DownBack.DeltaPosition = new Vector3(0f, -0.5f, -1.5f);
			DownBack.FrontMove = UpFront;
			DownBack.BackMove = UpBack;
			DownBack.LeftMove = LatLeft;
			DownBack.RightMove = LatRight;
			DownBack.DeltaRow1 = -2;
			DownBack.DeltaRow2 = -1;
			#endregion

			#region Lat Back
			LatBack.Side = new Vector3(0f, 0.5f, 0.5f);
			LatBack.Rotation = new Vector3(-1, 0, 0);
			LatBack.DeltaPosition = new Vector3(0f, 0f, -1f);
			LatBack.FrontMove = LatFront;
			LatBack.BackMove = LatBack;
			LatBack.LeftMove = UpLeft;
			LatBack.RightMove = UpRight;
			LatBack.DeltaRow1 = -1;
			LatBack.DeltaRow2 = -1;
			#endregion
			#region Up Back
			UpBack.Side = new Vector3(0f, 0.5f, 1f);
			UpBack.Rotation = new Vector3(-1, 0, 0);
			UpBack.DeltaPosition = new Vector3(0f, 0.5f, -1.5f);
			UpBack.FrontMove = DownFront;
			UpBack.BackMove = DownBack;
			UpBack.LeftMove = DownLeft;
			UpBack.RightMove = DownRight;
			UpBack.DeltaRow1 = -1;
			UpBack.DeltaRow2 = -2;
			#endregion
		}

		/// <summary>
		/// Left entries use +Z, Right -Z, Front +X and Back -X.
		/// </summary>
		public Vector3 Rotation;
		public Vector3 DeltaPosition;
		public Vector3 Side;
		/// <summary>
		/// The entry that follows when the next move goes in that direction.
		/// </summary>
		public MoveInfo LeftMove;
		public MoveInfo RightMove;
		public MoveInfo FrontMove;
		public MoveInfo BackMove;
		/// <summary>
		/// Row and column offsets paired as 1 and 2; an entry fills only one of the two pairs.
		/// </summary>
		public int DeltaRow1;
		public int DeltaRow2;
		public int DeltaCol1;
		public int DeltaCol2;
	}
}
