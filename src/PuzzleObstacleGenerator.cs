/*
 * Scatters random obstacle prefabs in stacked horizontal rings around this object when play
 * starts. Layer i draws a count between the min and max, scaled by obstacleLayerNumberRatio^i. It
 * places that many obstacles evenly around a circle of radius
 * obstacleCircleRadius·obstacleLayerRadiusRatio^i, raised by i·obstacleLayerOffset. Each obstacle
 * gets a random prefab and a random uniform scale and is parented to this object. OnDrawGizmos
 * shows the rings and the explosion origin sphere in the editor.
 */
using UnityEngine;

public class PuzzleObstacleGenerator : MonoBehaviour {
	public Vector3 obstacleCircleOffset;
	public Vector3 obstacleLayerOffset;
	public Vector3 explosionOriginOffset;
	public GameObject[] obstaclePrefabs;

	public float obstacleCircleRadius = 10.0f;
	public int obstacleLayers = 3;
	public float obstacleLayerRadiusRatio = 0.8f;
	public float obstacleLayerNumberRatio = 0.6f;

	public float obstacleMinNumber = 20.0f;
	public float obstacleMaxNumber = 40.0f;
	public float obstacleMinScale = 0.2f;
	public float obstacleMaxScale = 1.0f;

	public float explosionOriginRadius = 2.0f;
	public float explosionMinForce = 30.0f;
	public float explosionMaxForce = 50.0f;

	void Start () {
		UnityEngine.Random.seed = System.DateTime.Now.Millisecond;

		if(this.obstaclePrefabs != null && this.obstaclePrefabs.Length > 0){
			int numTypes = this.obstaclePrefabs.Length;

			// At least one layer is always generated.
			if(this.obstacleLayers < 1){
				this.obstacleLayers = 1;
			}

			for(int i = 0; i < this.obstacleLayers; i++){
				// Each layer draws its own count. With a draw of 30 on layer 2 and ratio 0.6,
				// 30·0.36 = 10.8, so 10 obstacles.
				int numObstacles = (int) Mathf.Floor((UnityEngine.Random.value *
				    (this.obstacleMaxNumber - this.obstacleMinNumber) + this.obstacleMinNumber) *
				    Mathf.Pow(this.obstacleLayerNumberRatio, i));
				// Equal angular spacing, so the obstacles close the full circle.
				float angleOffset = (2.0f * Mathf.PI) / numObstacles;
				float currentAngle = 0.0f;

				for(int j = 0; j < numObstacles; j++){
					int protoSelectionIndex = (int) Mathf.Floor(UnityEngine.Random.value * numTypes);
					// Random.value can be 1.0, which would index one past the last prefab; this
					// clamps it.
					protoSelectionIndex = (protoSelectionIndex != numTypes) ? protoSelectionIndex : protoSelectionIndex - 1; // Safety Check

					// With default ratios, the layer radii are 10, 8 and 6.4.
					Vector3 spawnCenter = this.transform.position + this.obstacleCircleOffset +
						i * this.obstacleLayerOffset + (this.obstacleCircleRadius *
						    Mathf.Pow(this.obstacleLayerRadiusRatio, i) *
					    	new Vector3(Mathf.Cos(currentAngle), 0.0f, Mathf.Sin(currentAngle)));

					GameObject newObstacle = GameObject.Instantiate(this.obstaclePrefabs[protoSelectionIndex],
					                                                spawnCenter, this.transform.rotation) as GameObject;

					float scale = UnityEngine.Random.value * (this.obstacleMaxScale - this.obstacleMinScale) + this.obstacleMinScale;
					// Multiplies the prefab's own scale, so the ratios between axes are kept.
					newObstacle.transform.localScale *= scale;
					newObstacle.transform.parent = this.transform;
					currentAngle += angleOffset;
				}
			}
		}
	}

	void OnDrawGizmos() {
		Gizmos.color = Color.white;

		for(int i = 0; i < this.obstacleLayers; i++){
			// Same centre and radius formula as Start, so the gizmo spheres match the spawned
			// rings.
			Gizmos.DrawWireSphere(this.transform.position + this.obstacleCircleOffset +
		                      i * this.obstacleLayerOffset, this.obstacleCircleRadius * Mathf.Pow(this.obstacleLayerRadiusRatio, i));
		}

		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(this.transform.position + this.explosionOriginOffset, this.explosionOriginRadius);
	}
}
