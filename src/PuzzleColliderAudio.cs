using UnityEngine;

public class PuzzleColliderAudio : MonoBehaviour {

	public AudioClip[] hitSounds;
	public float RelativeVelocityMagnitudeForSound = 10.0f;

	void OnCollisionEnter(Collision col) {
		
		if(col.relativeVelocity.magnitude > RelativeVelocityMagnitudeForSound)
		{
			// Choose a random one of the sounds
			int sound = Mathf.FloorToInt(Random.value * hitSounds.Length);
			// clamp the result to within the array
			if (sound >= hitSounds.Length) {
				sound = hitSounds.Length - 1;
			}
			audio.PlayOneShot(hitSounds[sound]);
		}
	}
}
