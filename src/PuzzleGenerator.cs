/*
 * Builds a cube-shaped 3D puzzle out of piece prefabs and later blasts its groups apart.
 * generatePuzzle drops random seed cells into a shared boolean grid. It then grows them
 * round-robin through a queue, one free neighbouring cell per turn, until a group can no longer
 * grow. Each finished group becomes a parent object holding one textured piece per cell. The group
 * containing cell (0,0,0) gets a PuzzleEndListener with the cube's extent and every created piece.
 * After explosionTimer fixed steps, FixedUpdate pushes every group away from the detonator once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PuzzleGenerator : MonoBehaviour {
	/// <summary>
	/// Gap added between neighbouring pieces on each axis, on top of the piece's own size.
	/// </summary>
	public float puzzlePieceOffset = 0.1f;
	public GameObject detonator;
	private Detonator detonatorScript;
	public int puzzleSize;
	/// <summary>
	/// Set only by generateObjectFrom, for the group that holds cell (0,0,0); generatePuzzle hands
	/// it the full piece list afterwards.
	/// </summary>
	private PuzzleEndListener endGameListener;
	public Material[] puzzleSideMaterials;

	/// <summary>
	/// One grid cell, given by its integer coordinates.
	/// </summary>
	private class puzzleElement{
		public int x;
		public int y;
		public int z;
		
		public puzzleElement(){}
		
		public puzzleElement(int _x, int _y, int _z){
			this.x = _x;
			this.y = _y;
			this.z = _z;
		}
	}
	
	/// <summary>
	/// The cells of one group, in the order they were claimed; the first is its seed.
	/// </summary>
	private class puzzleGroupElement{
		public LinkedList<puzzleElement> elements;
		
		public puzzleGroupElement(){}
	}
	
	private Vector3 offset;
	/// <summary>
	/// Full extent of the built cube on each axis: puzzleSize cells of spacing shift, minus the one
	/// trailing gap.
	/// </summary>
	private Vector3 transformCorrection;
	/// <summary>
	/// Distance between the centres of neighbouring pieces: piece size plus offset.
	/// </summary>
	private Vector3 shift;
	/// <summary>
	/// World-space renderer bounds of the piece prefab, read in generatePuzzle.
	/// </summary>
	private Bounds pESize;
	public int numPuzzleGroups;
	public GameObject puzzlePiece;
	public GameObject puzzleGroup;
	private LinkedList<GameObject> puzzleGroups;
	private LinkedList<GameObject> puzzleElements;
	public bool willExplode = true;
	/// <summary>
	/// Counted in FixedUpdate steps, not seconds.
	/// </summary>
	public int explosionTimer = 100;
	public Vector3 spawnRange;

	public float explosionRadius = 40.0f;
	public float explosionPower = 2000.0f;
	public float explosionUpwards = 2.0f;

	/// <summary>
	/// Static, so every PuzzleGenerator shares one grid; true marks a cell already claimed by some
	/// group.
	/// </summary>
	private static bool[,,] puzzleGrid;

	/// <summary>
	/// Values from a "puzzleConfig" object, if one exists, replace the inspector's size and group
	/// count before generation.
	/// </summary>
	void Start () {
		// For PuzzleConfig
		GameObject puzzleConfig = GameObject.Find("puzzleConfig");
		if(puzzleConfig != null){
			PuzzleConfig puzzleConfigScript = puzzleConfig.GetComponent<PuzzleConfig>();

			puzzleSize = puzzleConfigScript.getPuzzleSize();
			numPuzzleGroups = puzzleConfigScript.getNumPieces();
		}

		endGameListener = null;

		// Seeded from the millisecond part of the clock, which gives only 1000 possible seeds.
		UnityEngine.Random.seed = System.DateTime.Now.Millisecond;
		this.puzzleGroups = new LinkedList<GameObject>();
		this.puzzleElements = new LinkedList<GameObject>();
		this.offset = new Vector3(this.puzzlePieceOffset, this.puzzlePieceOffset, this.puzzlePieceOffset);
		this.transformCorrection = Vector3.zero;
		this.shift = Vector3.zero;
		this.pESize = new Bounds();
		this.generatePuzzle(this.puzzleSize, this.numPuzzleGroups);

		if(detonator != null){
			detonatorScript = detonator.GetComponent<Detonator>();
		}else{
			detonatorScript = null;
		}
	}

	/// <summary>
	/// The timer runs down one step per physics tick; once it reaches zero and willExplode is set,
	/// the blast runs a single time.
	/// </summary>
	void FixedUpdate () {
		if(this.willExplode && this.explosionTimer <= 0){
			if(this.detonator != null){
				foreach(GameObject puzzleGroup in this.puzzleGroups){
					puzzleGroup.rigidbody.AddExplosionForce(this.explosionPower,
					                                        this.detonator.transform.position,
					                                        this.explosionRadius,
					                                        this.explosionUpwards);
				}
			}

			if(detonatorScript != null){
				detonatorScript.Explode();
			}

			// Clearing the flag stops the blast from repeating, since the timer stays at zero.
			this.willExplode = false;
		}else if(this.explosionTimer > 0){
			this.explosionTimer--;
		}
	}

	/// <summary>
	/// Allocates a fresh grid for this size, which drops any claims left by an earlier generation.
	/// </summary>
	private void initializePuzzle(int puzzleSize){
		PuzzleGenerator.puzzleGrid = new bool[puzzleSize, puzzleSize, puzzleSize];

		for(int i = 0; i < puzzleSize; i++){
			for(int j = 0; j < puzzleSize; j++){
				for(int k = 0; k < puzzleSize; k++){
					PuzzleGenerator.puzzleGrid[i, j, k] = false;
				}
			}
		}
	}

	/// <summary>
	/// Grows a group by one random free cell next to any of its cells along the six axis
	/// directions. It returns false when no such cell exists, which tells generatePuzzle the group
	/// is finished.
	/// </summary>
	private bool expandElement(puzzleGroupElement pGE){
		List<puzzleElement> options = new List<puzzleElement>();
		puzzleElement newElement = null;

		// A free cell touching two cells of the group is added twice, so it is twice as likely to
		// be picked.
		foreach(puzzleElement elem in pGE.elements){
			if(elem.x + 1 < this.puzzleSize && !PuzzleGenerator.puzzleGrid[elem.x + 1, elem.y, elem.z]){
				newElement = new puzzleElement(elem.x + 1, elem.y, elem.z);
				options.Add(newElement);
			}
			if(elem.x - 1 >= 0 && !PuzzleGenerator.puzzleGrid[elem.x - 1, elem.y, elem.z]){
				newElement = new puzzleElement(elem.x - 1, elem.y, elem.z);
				options.Add(newElement);
			}
			if(elem.y + 1 < this.puzzleSize && !PuzzleGenerator.puzzleGrid[elem.x, elem.y + 1, elem.z]){
				newElement = new puzzleElement(elem.x, elem.y + 1, elem.z);
				options.Add(newElement);
			}
			if(elem.y - 1 >= 0 && !PuzzleGenerator.puzzleGrid[elem.x, elem.y - 1, elem.z]){
				newElement = new puzzleElement(elem.x, elem.y - 1, elem.z);
				options.Add(newElement);
			}
			if(elem.z + 1 < this.puzzleSize && !PuzzleGenerator.puzzleGrid[elem.x, elem.y, elem.z + 1]){
				newElement = new puzzleElement(elem.x, elem.y, elem.z + 1);
				options.Add(newElement);
			}
			if(elem.z - 1 >= 0 && !PuzzleGenerator.puzzleGrid[elem.x, elem.y, elem.z - 1]){
				newElement = new puzzleElement(elem.x, elem.y, elem.z - 1);
				options.Add(newElement);
			}
		}

		if(options.Count > 0){
			// Random.value can return exactly 1.0, which would make the index equal to Count; the
			// next line clamps that case.
			int rand = Mathf.FloorToInt(UnityEngine.Random.value * options.Count);
			rand = (rand != options.Count) ? rand : options.Count - 1; // Safety Check
			puzzleElement selection = options[rand];
			// The cell is marked before the group is requeued, so no other group can pick it.
			PuzzleGenerator.puzzleGrid[selection.x, selection.y, selection.z] = true;
			pGE.elements.AddLast(selection);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Writes UVs for the vertices of this piece whose normal equals nv. Across all pieces on that
	/// outer cube face, these UVs spread one image over the whole face.
	/// </summary>
	private void setSideUV(Vector3 sideElementIndex, MeshFilter sideMeshFilter, Vector3 nv){
		Mesh sideMesh = sideMeshFilter.mesh;
		Bounds meshBounds = sideMesh.bounds;
		Vector3 size = meshBounds.size;
		Vector3[] verticesArray = sideMesh.vertices;
		Vector3[] normalsArray = sideMesh.normals;

		Vector3 tangent = Vector3.zero;
		Vector3 vertex = Vector3.zero;
		Vector4[] tangentsArray = sideMesh.tangents;
		Vector2[] uvArray = sideMesh.uv;
		
		float udot = 0.0f;
		float vdot = 0.0f;
		float udenom = 0.0f;
		float vdenom = 0.0f;

		for(int i = 0; i < sideMesh.vertexCount; i++){
			// Vertices on other faces keep their UVs, so each call changes only one side.
			if(Mathf.Approximately(Vector3.Dot(normalsArray[i], nv), 1.0f)){
				tangent = tangentsArray[i];
				Vector3 binormal = Vector3.Cross(normalsArray[i], tangent);
				udenom = Vector3.Dot(tangent, size);
				vdenom = Vector3.Dot(binormal, size);
				// Moves the vertex to a corner-based position inside its mesh, then adds the cell
				// offset. With size 1 along the tangent and cell index 1, the vertex runs from 1
				// to 2.
				vertex = verticesArray[i] - sideMesh.bounds.center + (size / 2) +
					Vector3.Scale(sideElementIndex, size); // custom 3D translation application
				
				// With puzzleSize 3 and tangent +x, a vertex at 1 gives u = 1/(1*3) ≈ 0.33 and a
				// vertex at 2 gives ≈ 0.67, the middle third of the image.
				udot = Vector3.Dot(vertex, tangent);
				vdot = Vector3.Dot(vertex, binormal);
				
				// Custom 3D scaling
				udot /= udenom * puzzleSize;
				vdot /= vdenom * puzzleSize;
				
				uvArray[i].x = udot;
				uvArray[i].y = vdot;
			}
		}
		
		// MeshFilter.mesh is an instance owned by this object, so this change affects only this
		// piece's mesh.
		sideMeshFilter.mesh.uv = uvArray;
	}

	/// <summary>
	/// Gives a piece on the cube's surface the side material for each outer face it lies on, and
	/// fixes that face's UVs. A corner piece matches three tests. The material slots 0–5 must match
	/// the prefab's submesh order.
	/// </summary>
	private void determinePuzzleSideImage(Vector3 index, GameObject obj){
		Renderer renderer = obj.renderer;

		MeshFilter meshFilter = obj.GetComponent<MeshFilter>();
		Material[] materials = renderer.materials;

		if((int) index.x == 0){
			materials[3] = this.puzzleSideMaterials[0];
			this.setSideUV(index, meshFilter, -1.0f * Vector3.right);
		}
		if((int) index.x == this.puzzleSize - 1){
			materials[5] = this.puzzleSideMaterials[1];
			this.setSideUV(index, meshFilter, 1.0f * Vector3.right);
		}
		if((int) index.y == 0){
			materials[2] = this.puzzleSideMaterials[2];
			this.setSideUV(index, meshFilter, -1.0f * Vector3.up);
		}
		if((int) index.y == this.puzzleSize - 1){
			materials[4] = this.puzzleSideMaterials[3];
			this.setSideUV(index, meshFilter, 1.0f * Vector3.up);
		}
		if((int) index.z == 0){
			materials[0] = this.puzzleSideMaterials[4];
			this.setSideUV(index, meshFilter, -1.0f * Vector3.forward);
		}
		if((int) index.z == this.puzzleSize - 1){
			materials[1] = this.puzzleSideMaterials[5];
			this.setSideUV(index, meshFilter, 1.0f * Vector3.forward);
		}

		renderer.materials = materials;
	}

	/// <summary>
	/// Creates the group parent, then one positioned piece per cell with its index recorded, and
	/// registers everything in puzzleGroups and puzzleElements. It returns false and creates
	/// nothing if either prefab is missing or pGE is null.
	/// </summary>
	private bool generateObjectFrom(puzzleGroupElement pGE){
		if(this.puzzlePiece == null || this.puzzleGroup == null){
			return false;
		}

		Vector3 center;
		bool isSeedPresent = false;

		if(pGE != null){
			GameObject newPuzzleGroup = GameObject.Instantiate(this.puzzleGroup, this.transform.position, this.transform.rotation) as GameObject;
			newPuzzleGroup.transform.parent = this.transform;

			foreach(puzzleElement elem in pGE.elements){
				Vector3 index = new Vector3(elem.x, elem.y, elem.z);
				// Only the group owning cell (0,0,0) is flagged here.
				if(index == Vector3.zero){
					isSeedPresent = true;
				}

				// Cell index times spacing, shifted so the prefab's bounds start at the cell
				// corner.
				center = this.transform.position + Vector3.Scale(index, this.shift) + (this.pESize.size / 2) -
					this.pESize.center;
				GameObject newPuzzlePiece = GameObject.Instantiate(this.puzzlePiece, center, this.transform.rotation) as GameObject;
				
				PuzzlePieceIndex newPPI = newPuzzlePiece.GetComponent<PuzzlePieceIndex>();
				newPPI.set(elem.x, elem.y, elem.z);

				newPuzzlePiece.transform.parent = newPuzzleGroup.transform;
				this.puzzleElements.AddLast(newPuzzlePiece);

				this.determinePuzzleSideImage(index, newPuzzlePiece);
			}

			// Controlling Loose Pieces
			newPuzzleGroup.rigidbody.inertiaTensor = Vector3.one;
			// Shifts the whole group back by half the cube extent, so the cube is centred on the
			// generator. With size-1 pieces, offset 0.1 and puzzleSize 3, the extent is 3.2 and
			// the shift is 1.6.
			newPuzzleGroup.transform.Translate(-1.0f * this.transformCorrection / 2.0f);

			// Setting Listener
			if(isSeedPresent){
				newPuzzleGroup.AddComponent<PuzzleEndListener>();

				PuzzleEndListener endListener = newPuzzleGroup.GetComponent<PuzzleEndListener>();
				// Passes the same extent as transformCorrection: puzzleSize * shift − offset.
				endListener.setBounds(this.shift * this.puzzleSize - this.offset);
				this.endGameListener = endListener;
			}
			
			this.puzzleGroups.AddLast(newPuzzleGroup);

			return true;
		}

		return false;
	}

	/// <summary>
	/// Picks numPuzzleGroups distinct random cells, marks each claimed and queues it as a one-cell
	/// group.
	/// </summary>
	private void generateSeeds(Queue<puzzleGroupElement> processQueue){
		for(int i = 0; i < this.numPuzzleGroups; i++){
			int sx = 0;
			int sy = 0;
			int sz = 0;
			
			// Redraws until it lands on an unclaimed cell; each axis is clamped like the
			// expandElement index.
			do{
				sx = Mathf.FloorToInt(UnityEngine.Random.value * this.puzzleSize);
				sx = (sx != this.puzzleSize) ? sx : sx - 1; // Safety Check
				sy = Mathf.FloorToInt(UnityEngine.Random.value * this.puzzleSize);
				sy = (sy != this.puzzleSize) ? sy : sy - 1; // Safety Check
				sz = Mathf.FloorToInt(UnityEngine.Random.value * this.puzzleSize);
				sz = (sz != this.puzzleSize) ? sz : sz - 1; // Safety Check
			}while(PuzzleGenerator.puzzleGrid[sx, sy, sz]);
			
			puzzleGroupElement seed = new puzzleGroupElement();
			puzzleElement seedElement = new puzzleElement();
			seedElement.x = sx;
			seedElement.y = sy;
			seedElement.z = sz;
			seed.elements = new LinkedList<puzzleElement>();
			seed.elements.AddLast(seedElement);
			
			processQueue.Enqueue (seed);
			PuzzleGenerator.puzzleGrid[seedElement.x, seedElement.y, seedElement.z] = true;
			
		}
	}

	public void generatePuzzle(int _puzzleSize, int _numPuzzleGroups){
		// Capping the group count at the cell count leaves a free cell for every seed.
		numPuzzleGroups = Mathf.Min(_numPuzzleGroups, _puzzleSize * _puzzleSize * _puzzleSize);
		puzzleSize = _puzzleSize;

		this.pESize = this.puzzlePiece.renderer.bounds;
		// Spacing must be known before any piece is placed, since generateObjectFrom uses shift
		// and transformCorrection.
		this.shift = this.pESize.size + this.offset;

		this.transformCorrection.x = this.puzzleSize * this.shift.x - this.offset.x;
		this.transformCorrection.y = this.puzzleSize * this.shift.y - this.offset.y;
		this.transformCorrection.z = this.puzzleSize * this.shift.z - this.offset.z;
		
		this.initializePuzzle(this.puzzleSize);
		
		Queue<puzzleGroupElement> processQueue = new Queue<puzzleGroupElement>();
		
		this.generateSeeds(processQueue);
		
		puzzleGroupElement currentPGE = null;
		// Growing groups go back to the end of the queue, so groups take turns one cell at a time.
		// A group that cannot grow leaves the queue and is built immediately.
		while(processQueue.Count != 0){
			currentPGE = processQueue.Dequeue();
			if(this.expandElement(currentPGE)){
				processQueue.Enqueue(currentPGE);
			}else{
				this.generateObjectFrom(currentPGE);
			}
		}

		// The listener receives the pieces only after all groups exist, so it gets every piece.
		if(this.endGameListener != null){
			GameObject[] gameObjects = new GameObject[this.puzzleElements.Count];
			this.puzzleElements.CopyTo(gameObjects, 0);
			this.endGameListener.setElements(gameObjects);
		}
	}
}
