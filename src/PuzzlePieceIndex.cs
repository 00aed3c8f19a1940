/*
 * Records the grid cell of a piece; PuzzleGenerator sets it on each piece it creates.
 */
using UnityEngine;

public class PuzzlePieceIndex : MonoBehaviour {
	public int x;
	public int y;
	public int z;

	public void set(int _x, int _y, int _z){
		this.x = _x;
		this.y = _y;
		this.z = _z;
	}
}
