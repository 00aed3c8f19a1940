/*
 * Orbits the camera around target at distance: dragging with the right mouse button turns yaw and
 * pitch, and the scroll wheel zooms. Pressing C toggles isStationary, which freezes the camera's
 * transform while input still updates the angles and distance. Escape loads scene 0.
 */
using UnityEngine;

public class PuzzleGameCharacterCamera : MonoBehaviour {
	
	
	public bool isStationary = false;
	public Transform target;
	
	public float xSpeed = 250.0f;
	public float ySpeed = 120.0f;
	public float zSpeed = 0.1f;
	public float zFactor = 2.0f;
	public float zExp = 2.0f;
	
	public float zMinLimit = 2.0f;
	public float zMaxLimit = 20.0f;
	
	public float yMinLimit = -20;
	public float yMaxLimit = 80;
	
	public float distance;

	private float x = 0.0f;
	private float y = 0.0f;
		
	// Use this for initialization
	public void Start() {
		Vector3 angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;
		
		if (rigidbody) {
			rigidbody.freezeRotation = true;
		}
	}
	
	public void LateUpdate() {

		if(Input.GetKeyUp(KeyCode.C))
			isStationary = !isStationary;

		if(Input.GetKeyUp(KeyCode.Escape))
		{
			Application.LoadLevel(0);
		}
		
		if (target) {
			float maxLim = zMaxLimit - zMinLimit;
			float currLim = distance - zMinLimit;
			// Zoom steps grow with distance. With limits 2 to 20, zFactor 2 and zExp 2, zFac is
			// (18/18)^2*2+1 = 3 at distance 20 and 1 at distance 2.
			float zFac = Mathf.Pow(currLim / maxLim, zExp) * zFactor + 1.0f;
			
			distance -= Input.GetAxis("Mouse ScrollWheel") * zSpeed * zFac;
			
			if(distance < zMinLimit)
			{
				distance = zMinLimit;
			}
			else if(distance > zMaxLimit)
			{
				distance = zMaxLimit;
			}
			
			if(Input.GetMouseButton(1))
			{
				x += Input.GetAxis("Mouse X") * xSpeed * 0.02f;
				y -= Input.GetAxis("Mouse Y") * ySpeed * 0.02f;
				y = ClampAngle(y, yMinLimit, yMaxLimit);
			}
			
			if(!isStationary)
			{
				
				Quaternion rotation = Quaternion.Euler(y, x, 0);
				Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance);
				
				position += target.position;
				transform.position = position;
				transform.rotation = rotation;
			}
		}
	}
	
	/// <summary>
	/// Wraps the angle by at most one turn before clamping. With pitch limits of -20 to 80, an
	/// angle of 370 becomes 10.
	/// </summary>
	static float ClampAngle (float angle, float min, float max) {
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}
}
