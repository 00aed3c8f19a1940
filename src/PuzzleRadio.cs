/*
 * Plays its clips in turn while switched on and stops playback when switched off. While a clip
 * plays, FixedUpdate gives the body a small upward push each time the accumulated time passes
 * period·periodFactor.
 */
using UnityEngine;

public class PuzzleRadio : MonoBehaviour {
	public AudioClip[] clips;
	public int nextClip = 0;
	private float timeAcc = 0.0f;

	public float effectPower = 0.01f;

	public bool onOffSwitch = true;
	private float period = 1.0f;
	public float periodFactor = 10000.0f;

	void Update () {
		if(onOffSwitch){
			// Wraps to the first clip after the last one.
			if(nextClip >= clips.Length){
				nextClip = 0;
			}
			
			if((audio != null) && !audio.isPlaying && clips.Length > 0){
				audio.clip = clips[nextClip];
				// The duration of one sample. At 44100 Hz with factor 10000, pushes come about
				// every 0.23 s.
				period = 1.0f / audio.clip.frequency;
				nextClip++;
				audio.Play();
			}
		}else{
			if(audio != null && audio.isPlaying){
				audio.Stop();
			}
		}
	}

	void FixedUpdate() {
		// Accumulates time even while silent, so the first push may come as soon as a clip starts.
		timeAcc += Time.deltaTime;
		if(audio != null && audio.isPlaying && timeAcc > period * periodFactor){
			this.rigidbody.AddForce(Vector3.up * effectPower);
			timeAcc = 0.0f;
		}
	}
}
