/*
 * Draws the start menu: two text fields for piece count and puzzle dimension, plus Play and Exit
 * buttons. The public rectangles hold positions as fractions of the screen. Awake and then every
 * Update multiply them by the current screen size into the private pixel rectangles that OnGUI
 * draws with, so the layout follows window resizing. Each OnGUI pass parses both fields and pushes
 * any valid integer into the PuzzleConfig found on puzzleConfigObject.
 */
using UnityEngine;

public class PuzzleGUI : MonoBehaviour {
	public GameObject puzzleConfigObject;
	private PuzzleConfig config;

	public Rect PieceCountLabelPos;
	public Rect PieceCountFieldPos;

	public Rect PuzzleSizeLabelPos;
	public Rect PuzzleSizeFieldPos;

	public Rect PlayButtonPos;
	public Rect ExitButtonPos;


	private Rect PieceCountLabelPosOrg;
	private Rect PieceCountFieldPosOrg;
	
	private Rect PuzzleSizeLabelPosOrg;
	private Rect PuzzleSizeFieldPosOrg;

	private Rect PlayButtonPosOrg;
	private Rect ExitButtonPosOrg;



	private string numPuzzlePieces;
	private string numPuzzleSize;

	void Awake()
	{
		// puzzleConfigObject must be assigned and must carry a PuzzleConfig, since OnGUI calls the
		// setters on config every pass.
		config = puzzleConfigObject.GetComponent<PuzzleConfig> ();

		// The field text starts at the same 6 and 3 that PuzzleConfig.Awake sets.
		numPuzzlePieces = "6";
		numPuzzleSize = "3";
			


		// Example: a fraction rectangle (0.1, 0.2, 0.3, 0.05) on a 1000x800 screen becomes the
		// pixel rectangle (100, 160, 300, 40).
		PieceCountLabelPosOrg = new Rect (PieceCountLabelPos.x * Screen.width, PieceCountLabelPos.y * Screen.height, PieceCountLabelPos.width * Screen.width, PieceCountLabelPos.height * Screen.height);
		PieceCountFieldPosOrg = new Rect (PieceCountFieldPos.x * Screen.width, PieceCountFieldPos.y * Screen.height, PieceCountFieldPos.width * Screen.width, PieceCountFieldPos.height * Screen.height);

		PuzzleSizeLabelPosOrg = new Rect (PuzzleSizeLabelPos.x * Screen.width, PuzzleSizeLabelPos.y * Screen.height, PuzzleSizeLabelPos.width * Screen.width, PuzzleSizeLabelPos.height * Screen.height);
		PuzzleSizeFieldPosOrg = new Rect (PuzzleSizeFieldPos.x * Screen.width, PuzzleSizeFieldPos.y * Screen.height, PuzzleSizeFieldPos.width * Screen.width, PuzzleSizeFieldPos.height * Screen.height);

		PlayButtonPosOrg = new Rect (PlayButtonPos.x * Screen.width, PlayButtonPos.y * Screen.height, PlayButtonPos.width * Screen.width, PlayButtonPos.height * Screen.height);
		ExitButtonPosOrg = new Rect (ExitButtonPos.x * Screen.width, ExitButtonPos.y * Screen.height, ExitButtonPos.width * Screen.width, ExitButtonPos.height * Screen.height);
	}

	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () {
			// The rectangles are recomputed each frame so the pixel layout tracks changes in
			// screen size.
			PieceCountLabelPosOrg.x = PieceCountLabelPos.x * Screen.width;
			PieceCountLabelPosOrg.y = PieceCountLabelPos.y * Screen.height;
			PieceCountLabelPosOrg.width = PieceCountLabelPos.width * Screen.width;
			PieceCountLabelPosOrg.height = PieceCountLabelPos.height * Screen.height;

			PieceCountFieldPosOrg.x = PieceCountFieldPos.x * Screen.width;
			PieceCountFieldPosOrg.y = PieceCountFieldPos.y * Screen.height;
			PieceCountFieldPosOrg.width = PieceCountFieldPos.width * Screen.width;
			PieceCountFieldPosOrg.height = PieceCountFieldPos.height * Screen.height;

			PuzzleSizeLabelPosOrg.x = PuzzleSizeLabelPos.x * Screen.width;
			PuzzleSizeLabelPosOrg.y = PuzzleSizeLabelPos.y * Screen.height;
			PuzzleSizeLabelPosOrg.width = PuzzleSizeLabelPos.width * Screen.width;
			PuzzleSizeLabelPosOrg.height = PuzzleSizeLabelPos.height * Screen.height;


			PuzzleSizeFieldPosOrg.x = PuzzleSizeFieldPos.x * Screen.width;
			PuzzleSizeFieldPosOrg.y = PuzzleSizeFieldPos.y * Screen.height;
			PuzzleSizeFieldPosOrg.width = PuzzleSizeFieldPos.width * Screen.width;
			PuzzleSizeFieldPosOrg.height = PuzzleSizeFieldPos.height * Screen.height;

			PlayButtonPosOrg.x = PlayButtonPos.x * Screen.width;
			PlayButtonPosOrg.y = PlayButtonPos.y * Screen.height;
			PlayButtonPosOrg.width = PlayButtonPos.width * Screen.width;
			PlayButtonPosOrg.height = PlayButtonPos.height * Screen.height;


			ExitButtonPosOrg.x = ExitButtonPos.x * Screen.width;
			ExitButtonPosOrg.y = ExitButtonPos.y * Screen.height;
			ExitButtonPosOrg.width = ExitButtonPos.width * Screen.width;
			ExitButtonPosOrg.height = ExitButtonPos.height * Screen.height;

	}


	
	void OnGUI()
	{
		// The black text colour applies to every control drawn later in this pass.
		GUI.contentColor = Color.black;

			GUI.Label(PieceCountLabelPosOrg, "Number of Puzzle Pieces: ");
			numPuzzlePieces = GUI.TextField(PieceCountFieldPosOrg, numPuzzlePieces);		
			
			GUI.Label(PuzzleSizeLabelPosOrg, "Puzzle Dimension: ");
			numPuzzleSize = GUI.TextField(PuzzleSizeFieldPosOrg, numPuzzleSize);
		
			int parsedValue;
			// Text that is empty or not an integer is ignored, so config keeps its last valid
			// value. Zero and negative numbers parse and pass through unchanged.
			if(numPuzzlePieces != string.Empty && int.TryParse(numPuzzlePieces, out parsedValue))
			{
				config.setNumPieces(parsedValue);
			}
			if(numPuzzleSize != string.Empty && int.TryParse(numPuzzleSize, out parsedValue))
			{
				config.setPuzzleSize(parsedValue);
			}
		
			if(GUI.Button(PlayButtonPosOrg, "Play Game"))
			{
				// Loads the scene at build index 1, following the order of the build settings.
				Application.LoadLevel(1);	
			}
		
			if(GUI.Button(ExitButtonPosOrg, "Exit Game"))
			{
				Application.Quit();	
			}
	
	}
}
