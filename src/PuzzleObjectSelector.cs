/*
 * Lets the player grab physics objects with the left or middle mouse button. It raycasts from the
 * main camera and accepts hits within subjectControlDistance of subject. The object's tag picks
 * which controller script receives select with the hit normal and mouse position. While an object
 * is held, g and f toggle its gravity and freeze, and a line is drawn from subject to the grabbed
 * point.
 */
using UnityEngine;

public class PuzzleObjectSelector : MonoBehaviour {
	public Transform subject;
	public float subjectControlDistance = 20.0f;
	private Transform currentSelection;
	private PuzzleSelectableObject currentSelectionScript;
	private Vector3 selectionPoint;
	private RaycastHit hitInfo;

	private LineRenderer lineRenderer;

	// Use this for initialization
	void Start () {
		this.hitInfo = new RaycastHit ();
		this.selectionPoint = Vector3.zero;
		this.lineRenderer = GetComponent<LineRenderer> ();
	}

	// Update is called once per frame
	void Update () {
		if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(2)){
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

			// A hit too far from subject counts as no hit.
			bool hitWillGenerateForce = Physics.Raycast(ray, out this.hitInfo) &&
				Vector3.Distance(this.subject.position, this.hitInfo.point) < this.subjectControlDistance;

			if(hitWillGenerateForce){
				// Only these three tags are handled; clicking any other object leaves the current
				// selection as it was.
				if(this.hitInfo.transform.tag == "PGCO"){
					this.currentSelectionScript = this.hitInfo.transform.GetComponent<PuzzleObstacleController>();

					if(this.currentSelectionScript != null){
						this.currentSelectionScript.select(this.hitInfo.normal, Input.mousePosition);
					}

					this.currentSelection = this.hitInfo.transform;
					// Stored in the object's local space, so the line end follows the grabbed
					// point as the object moves and turns.
					this.selectionPoint = this.hitInfo.transform.InverseTransformPoint(this.hitInfo.point);
				}else if(this.hitInfo.transform.tag == "PGCP"){
					this.currentSelectionScript = this.hitInfo.transform.GetComponent<PuzzlePieceController>();
					
					if(this.currentSelectionScript != null){
						this.currentSelectionScript.select(this.hitInfo.normal, Input.mousePosition);
					}
					
					this.currentSelection = this.hitInfo.transform;
					this.selectionPoint = this.hitInfo.transform.InverseTransformPoint(this.hitInfo.point);
				}else if(this.hitInfo.transform.tag == "PGCR"){
					this.currentSelectionScript = this.hitInfo.transform.GetComponent<PuzzleRadioController>();

					if(this.currentSelectionScript != null){
						this.currentSelectionScript.select(this.hitInfo.normal, Input.mousePosition);
					}

					this.currentSelection = this.hitInfo.transform;
					this.selectionPoint = this.hitInfo.transform.InverseTransformPoint(this.hitInfo.point);
				}
			}
		}else if(!Input.GetMouseButton(0) && !Input.GetMouseButton(2)){
			this.currentSelection = null;
		}

		if(this.currentSelection != null){
			// Gravity and Freeze control for Selected Objects
			if(Input.GetKeyDown("g") && this.currentSelectionScript != null){
				this.currentSelectionScript.turnGravity();
			}
			if(Input.GetKeyDown("f") && this.currentSelectionScript != null){
				this.currentSelectionScript.turnFreeze();
			}

			// Force Indicator
			if(!this.lineRenderer.enabled){
				this.lineRenderer.enabled = true;
			}
			
			// 0 : @subject's starting position
			// 1 : @currentSelection's starting position
			this.lineRenderer.SetPosition(0, this.subject.position);
			// Position 1 is converted back to world space each frame from the stored local point.
			this.lineRenderer.SetPosition(1, this.currentSelection.transform.TransformPoint(this.selectionPoint));
		}else if(this.lineRenderer.enabled){
			// Force Indicator shut off
			this.lineRenderer.enabled = false;
		}
	}
}
