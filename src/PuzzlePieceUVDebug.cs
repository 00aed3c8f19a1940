/*
 * Draws a gizmo ray from each vertex of this object's mesh, pointing along uv.x·tangent +
 * uv.y·binormal. This makes the UVs written by setSideUV visible in the scene view.
 */
using UnityEngine;

public class PuzzlePieceUVDebug : MonoBehaviour {

	void OnDrawGizmos() {
		MeshFilter mf = GetComponent<MeshFilter>();
		Mesh mesh = mf.mesh;
		
		for(int i = 0; i < mesh.vertexCount; i++){
			Vector3 vector = mesh.uv[i].x * mesh.tangents[i];
			Vector3 binormal = Vector3.Cross(mesh.normals[i], mesh.tangents[i]);
			vector += mesh.uv[i].y * binormal;
			vector = this.transform.TransformDirection(vector);
			Gizmos.DrawRay(this.transform.TransformPoint(mesh.vertices[i]), vector);
		}
	}
}
