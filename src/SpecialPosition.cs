using UnityEngine;

/// <summary>
/// Holds all the Position Types that a building can have, like input/output
/// </summary>
public class SpecialPosition {
	/// <summary>
	/// Holds the Position Type
	/// </summary>
	public enum Type {
		None,
		Input,
		Output,
		Both = None
	}

	/// <summary>
	/// Holds the direction the Position is facing
	/// </summary>
	public enum Dir {
		Right,
		Left,
		Up,
		Down
	}
	
	public Pathfinding.Pos localPos;
	public Pathfinding.Pos pos;
	public Type type;
	public Dir dir;

	/// <summary>
	/// Basic Constructor
	/// </summary>
	/// <param name="pos"></param>
	/// <param name="dir"></param>
	/// <param name="type"></param>
	public SpecialPosition(Pathfinding.Pos pos, Dir dir, Type type = Type.None) {
		this.pos = pos;
		this.localPos = pos;
		this.dir = dir;
		this.type = type;
	}

	/// <summary>
	/// Gets the World Vector of the Position, scaled by 10
	/// </summary>
	/// <returns></returns>
	public Vector3 GetWorldVector() {
		// World units are tiles times 10, so tile (3,4) maps to (30,40).
		return new Vector3(pos.x*10f, pos.y*10f);
	}
		
	/// <summary>
	/// Gets the specific position inside the tile that this special position is located.
	/// So if the Position is at the left of a Building and the direction is Left, this would be the actual building tile
	/// </summary>
	/// <returns></returns>
	public Pathfinding.Pos GetPosInside() {
		Pathfinding.Pos posInside = this.pos;
		switch (dir) {
		case Dir.Left:
		// Any value not listed falls through to the Left offset.
		default:
			posInside.x -= 1;
			break;
		case Dir.Right:
			posInside.x += 1;
			break;
		case Dir.Up:
			posInside.y += 1;
			break;
		case Dir.Down:
			posInside.y -= 1;
			break;
		}
		return posInside;
	}

	/// <summary>
	/// Gets the World Vector of the specific position inside the tile that this special position is located.
	/// So if the Position is at the left of a Building and the direction is Left, this would be the actual building tile
	/// </summary>
	public Vector3 GetWorldVectorInside() {
		Pathfinding.Pos posInside = GetPosInside();
		return new Vector3(posInside.x*10f, posInside.y*10f);
	}

	/// <summary>
	/// Gets the World Vector of the middle of the specific position inside the tile that this special position is located.
	/// So if the Position is at the left of a Building and the direction is Left, this would be in the middle of the actual building tile
	/// </summary>
	public Vector3 GetWorldVectorInsideHalf() {
		Pathfinding.Pos posInside = new Pathfinding.Pos(0, 0);
		switch (dir) {
		case Dir.Left:
		default:
			posInside.x -= 1;
			break;
		case Dir.Right:
			posInside.x += 1;
			break;
		case Dir.Up:
			posInside.y += 1;
			break;
		case Dir.Down:
			posInside.y -= 1;
			break;
		}
		// The offset is half a tile (5 units) toward the facing side. Example: pos (3,4) facing Up
		// gives (30,45).
		return new Vector3(pos.x*10f+posInside.x*5f, pos.y*10f+posInside.y*5f);
	}
	
	/// <summary>
	/// Gets the rotation based on the Special Position direction
	/// Right = 0, Left = -180, Up = 90, Down = -90
	/// </summary>
	public int GetRotation() {
		switch (dir) {
		default: return 0;
		case Dir.Right: return 0;
		// -180 and 180 give the same rotation around z.
		case Dir.Left: return -180;
		case Dir.Up: return 90;
		case Dir.Down: return -90;
		}
	}

	/// <summary>
	/// Gets the rotation based on the Special Position direction, but converts it to a Vector3 so it can be used as a Transform.rotation
	/// </summary>
	public Vector3 GetRotationEulerVector() {
		return new Vector3(0f, 0f, GetRotation());
	}

	/// <summary>
	/// Gets the position based on the Special Position position. A unit on the position would be inside and in front of the building.
	/// </summary>
	/// <returns></returns>
	public Vector3 GetFinalPos() {
		switch (dir) {
		// This is an offset one tile (10 units) toward the facing side, not an absolute position.
		// The default branch covers Left.
		default: return new Vector3(-10f, 0f);
		case Dir.Right: return new Vector3(+10f, 0f);
		case Dir.Up: return new Vector3(0f, +10f);
		case Dir.Down: return new Vector3(0f, -10f);
		}
	}
}
