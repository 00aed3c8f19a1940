/*
 * Holds the piece count and puzzle dimension in static fields, which Awake resets to 6 and 3 while
 * keeping this object alive across scene loads.
 */
using UnityEngine;

public class PuzzleConfig : MonoBehaviour {
	
	public static int numberOfPieces = 6;
	public static int sizeOfPuzzle = 3;
	
	// Use this for initialization
	void Awake () 
	{
		DontDestroyOnLoad(transform.gameObject);

		numberOfPieces = 6;
		sizeOfPuzzle = 3;

	}
	
	public void setNumPieces(int num)
	{
		numberOfPieces = num;
	}
	
	public void setPuzzleSize(int num)
	{
		sizeOfPuzzle = num;
	}

	public int getPuzzleSize()
	{
		return sizeOfPuzzle;
	}
	
	public int getNumPieces()
	{
		return numberOfPieces;
	}
}
