/*
 * Adds on/off control to a selectable radio. While selected, releasing x toggles the PuzzleRadio
 * switch. Mouse buttons then drive translation and rotation in the same way as the other
 * selectable controllers.
 */
using UnityEngine;

public class PuzzleRadioController : PuzzleSelectableObject {
	private float disp;

	private PuzzleRadio puzzleRadio;
	
	// Use this for initialization
	void Start () {
		this.puzzleRadio = GetComponent<PuzzleRadio> ();
	}
	
	// Update is called once per frame
	void Update () {
		if(this.isSelected){
			// Handle Radio On Off
			if(Input.GetKeyUp("x")){
				this.puzzleRadio.onOffSwitch = !this.puzzleRadio.onOffSwitch;
			}

			bool isStillSelected = true;
			if(Input.GetMouseButton(0)){
				// On Move Selection
				this.willTranslate = true;
				isStillSelected = false;
			}else{
				this.willTranslate = false;
			}
			
			if(Input.GetMouseButton(2)){
				// On Spin Selection
				this.willRotate = true;
				isStillSelected = false;
			}else{
				this.willRotate = false;
			}
			
			// Relinquish Selection
			if(isStillSelected){
				this.isSelected = false;
			}
		}else{
			this.willRotate = false;
			this.willTranslate = false;
		}
	}

	void FixedUpdate(){
		Vector3 delta = Input.mousePosition - this.initialMousePos;
		
		if(this.willTranslate){
			// With mouse z at 0, disp is −dx − dy, scaled along the clicked normal.
			this.disp = -1.0f * delta.x + -1.0f * delta.y + 1.0f * delta.z;
			
			this.rigidbody.AddForce(this.disp * this.transformAxis * this.translateAxisScaler);
		}else if(this.willRotate){
			this.disp = delta.x + delta.y + delta.z;
			
			this.rigidbody.AddTorque(this.disp * this.transformAxis * this.rotateAxisScaler);
		}
	}
}
