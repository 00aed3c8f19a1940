/*
 * Watches a set of objects and shows a completion window once all of them lie inside a box
 * anchored at this transform. setBounds and setElements must supply the box size and the objects
 * before a win can register. After startDelay frames, Update checks the win condition once every
 * puzzleEndDelay + 1 frames, because it counts puzzleEndTicks down to zero and then reloads it
 * after each check. On a win it stops checking and records the seconds since level load. OnGUI
 * then draws a draggable window whose Ok button loads scene 0.
 */
using UnityEngine;

public class PuzzleEndListener : MonoBehaviour {
	public int puzzleEndDelay = 5;
	public int startDelay = 120;
	public int puzzleEndTicks;
	private Vector3 puzzleBounds;
	public float puzzleExtents = 0.05f;
	
	public Rect endWindowRectangle;
	public Rect endTimeRectangle;
	public Rect endButtonRectangle;
	private bool isGameFinished;
	private string completionTime = string.Empty;
	
	public GameObject[] elements;
	
	void Awake()
	{
		elements = null;
		isGameFinished = false;
		
		endWindowRectangle = new Rect (10, 20, 100, 20);
		endTimeRectangle = new Rect(20,18,150,20);
		endButtonRectangle = new Rect (34, 40, 100, 20);
	}
	
	public void setBounds(Vector3 b)
	{
		puzzleBounds = b;
	}
	
	public void setElements(GameObject[] elems)
	{
		elements = elems;
	}



	// private methods
	private bool withinBounds(GameObject o)
	{
		// Converts the renderer's world-space box corners into this transform's local space. The
		// object passes if they lie between -puzzleExtents and puzzleBounds + puzzleExtents on
		// each axis. For example, with bounds (3,3,3) and extents 0.05, both corners must fall
		// within -0.05 to 3.05.
		Bounds b = o.renderer.bounds;
		Vector3 localMin = transform.InverseTransformPoint(b.min);
		Vector3 localMax = transform.InverseTransformPoint(b.max);


		Vector3 lowerLimit = Vector3.one * -puzzleExtents;
		Vector3 upperLimit = puzzleBounds - lowerLimit;



		if( localMax.x <= upperLimit.x && localMax.y <= upperLimit.y && localMax.z <= upperLimit.z &&
		   localMin.x >= lowerLimit.x && localMin.y >= lowerLimit.y && localMin.z >= lowerLimit.z)
		{
			return true;
		}
		return false;
		

	}
	
	// Update is called once per frame
	void Update () {
		
		if(isGameFinished == false)
		{
			if(startDelay > 0)
			{
				startDelay--;
			}
			else if(puzzleEndTicks > 0)
			{
				puzzleEndTicks--;
			}
			else
			{
				
				// Check for the win conditions
				if(elements != null)
				{
					// One object outside the box fails the whole check, while an empty array
					// counts as a win.
					bool bWin = true;
					for(int i = 0; i < elements.Length; i++)
					{
						 if(withinBounds(elements[i]) == false)
						{
							bWin = false;
							break;
						}
					}
					
					// Check for completion of the game
					if(bWin)
					{
						Debug.Log("GAME FINISHED!");
						isGameFinished = true;
						
						// Setting x to 0.4 and width to 0.2 of the screen centres the window
						// horizontally near the bottom.
						endWindowRectangle.x = Screen.width * 0.4f;
						endWindowRectangle.y = Screen.height * 0.85f;
						endWindowRectangle.width = Screen.width * 0.2f;
						endWindowRectangle.height = Screen.height * 0.1f;
						
						completionTime = Time.timeSinceLevelLoad.ToString();
					}
					else
					{
						isGameFinished = false;
					}
				}
				else
				{
					isGameFinished = false;
				}
				
				puzzleEndTicks = puzzleEndDelay;
				
			}
			
		}
	}
	
	void OnGUI()
	{
		if(isGameFinished == true)
		{
			endWindowRectangle = GUI.Window(0, endWindowRectangle, GameEndWindow, "Congratulations!");
		}
	}
	
	void GameEndWindow(int windowID)
	{
		GUI.Label(endTimeRectangle, "Time:" + completionTime + " Sec(s)");
		if(GUI.Button(endButtonRectangle, "Ok"))
		{
			Application.LoadLevel(0);
		}
		
		GUI.DragWindow();
	}
	
	
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawLine(transform.position, transform.position + transform.right * puzzleBounds.x);
		Gizmos.color = Color.green;
		Gizmos.DrawLine(transform.position, transform.position + transform.up * puzzleBounds.y);
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(transform.position, transform.position + transform.forward * puzzleBounds.z);
	}
	
}
