using UnityEngine;

public class PuzzleGameBackground : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		// The texture is stretched to the full screen each frame so it follows resizes.
		Rect r = guiTexture.pixelInset;
		r.x = 0;
		r.y = 0;
		r.height = Screen.height;
		r.width = Screen.width;
		guiTexture.pixelInset = r;
	}
}
