/*
 * Base class for objects PuzzleObjectSelector can grab. It holds the selection state, clicked
 * normal and starting mouse position that subclasses read in Update and FixedUpdate. It also
 * provides the gravity and freeze toggles bound to the g and f keys.
 */
using UnityEngine;

public class PuzzleSelectableObject : MonoBehaviour {
	protected bool isSelected;
	protected Vector3 initialMousePos;

	protected bool willTranslate;
	protected bool willRotate;
	protected Vector3 transformAxis;

	public float translateAxisScaler = 2.0f;
	public float rotateAxisScaler = 2.0f;

	/// <summary>
	/// Called by the selector on click; the axis is the hit surface normal and mousePos is the
	/// reference for later drag deltas.
	/// </summary>
	public void select(Vector3 axis, Vector3 mousePos){
		this.isSelected = true;
		this.transformAxis = axis;
		this.initialMousePos = mousePos;
	}

	public void turnGravity(){
		this.rigidbody.useGravity = !this.rigidbody.useGravity;
	}

	public void turnFreeze(){
		// Any constraint other than None, even a partial one, is switched to None.
		if(this.rigidbody.constraints == RigidbodyConstraints.None){
			this.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
			Debug.Log("Freeze All");
		}else{
			this.rigidbody.constraints = RigidbodyConstraints.None;
			Debug.Log("Freeze None");
		}
	}

	// Use this for initialization
	void Start () {
		// Defaults used until the first select call replaces them.
		this.transformAxis = Vector3.up;
		this.rigidbody.constraints = RigidbodyConstraints.None;
		this.initialMousePos = Input.mousePosition;
		this.isSelected = false;
		this.willTranslate = false;
		this.willRotate = false;
	}
}
