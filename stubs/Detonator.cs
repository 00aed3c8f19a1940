// Stand-in for Detonator, an outside explosion effect for Unity, which is not rebuilt: Explode()
// prints where it went off.
using System;
using UnityEngine;

public class Detonator : MonoBehaviour {
	public void Explode() {
		Console.WriteLine("Detonator explodes at " + transform.position);
	}
}
