// The start: builds the game's two levels from the project's own classes, with blank placeholder
// art, and plays them on the engine stand-in, one line of a script from standard input at a time.
using System;
using System.Linq;
using UnityEngine;

public static class PuzzleStart {
	public static void Main() {
		Begin();
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null) {
			Run(line);
		}
	}

	public static void Begin() {
		Engine.Begin(BuildMenu, BuildGame);
	}

	// frames N, mouse X Y, down B, up B, key K, type TEXT, scroll V, screen W H, show
	public static void Run(string line) {
		string[] command = line.Trim().Split(new char[] { ' ' }, 2);
		string[] words = line.Trim().Split(' ');
		switch (command[0]) {
			case "frames":
				for (int i = int.Parse(words[1]); i > 0 && !Engine.quit; i--) Engine.Frame();
				break;
			case "mouse":
				Input.MoveMouse(float.Parse(words[1]), float.Parse(words[2]));
				break;
			case "down":
				Input.Press("mouse " + words[1]);
				break;
			case "up":
				Input.Release("mouse " + words[1]);
				break;
			case "key":
				Input.Press(words[1]);
				Input.Release(words[1]);
				break;
			case "type":
				Input.Type(command[1]);
				break;
			case "scroll":
				Input.Scroll(float.Parse(words[1]));
				break;
			case "screen":
				Screen.width = int.Parse(words[1]);
				Screen.height = int.Parse(words[2]);
				break;
			case "show":
				Show();
				break;
		}
	}

	static void Show() {
		Engine.DrawGizmos();
		foreach (GameObject o in GameObject.FindObjectsOfType(typeof(GameObject))) {
			if (o.transform.parent == null) Print(o.transform, "");
		}
		foreach (string s in Engine.gui) Console.WriteLine("gui " + s);
		foreach (string s in Engine.gizmos) Console.WriteLine("gizmo " + s);
	}

	static void Print(Transform t, string indent) {
		string s = indent + t.gameObject.name + " [" + t.tag + "] at " + t.position + " turned " + t.eulerAngles + " scaled " + t.localScale;
		Rigidbody body = t.rigidbody;
		if (body) s += " velocity " + body.velocity + " spin " + body.angularVelocity + (body.useGravity ? " gravity " : " ") + body.constraints;
		Renderer renderer = t.renderer;
		if (renderer) s += " materials " + string.Join(",", renderer.materials.Select(m => m.name));
		AudioSource audio = t.audio;
		if (audio && audio.isPlaying) s += " playing " + audio.clip.name;
		LineRenderer line = t.GetComponent<LineRenderer>();
		if (line && line.enabled) s += " line " + line.positions[0] + " to " + line.positions[1];
		GUITexture texture = t.guiTexture;
		if (texture) s += " inset " + texture.pixelInset;
		Console.WriteLine(s);
		foreach (Transform child in t) Print(child, indent + "  ");
	}

	// Level 0, the menu; its rects are screen fractions.
	static void BuildMenu() {
		GameObject config = new GameObject("puzzleConfig");
		config.AddComponent<PuzzleConfig>();
		PuzzleGUI gui = new GameObject("GUI").AddComponent<PuzzleGUI>();
		gui.puzzleConfigObject = config;
		gui.PieceCountLabelPos = new Rect(0.3f, 0.3f, 0.25f, 0.05f);
		gui.PieceCountFieldPos = new Rect(0.55f, 0.3f, 0.1f, 0.05f);
		gui.PuzzleSizeLabelPos = new Rect(0.3f, 0.4f, 0.25f, 0.05f);
		gui.PuzzleSizeFieldPos = new Rect(0.55f, 0.4f, 0.1f, 0.05f);
		gui.PlayButtonPos = new Rect(0.4f, 0.55f, 0.2f, 0.08f);
		gui.ExitButtonPos = new Rect(0.4f, 0.7f, 0.2f, 0.08f);
	}

	// Level 1, the game. With no ground in the stand-in, the bodies float until g turns gravity on.
	static void BuildGame() {
		Mesh cube = Cube();
		Material blank = new Material("blank");
		AudioClip[] hits = { Clip("hit1", 0.2f), Clip("hit2", 0.3f) };

		GameObject piece = Model("PuzzlePiece", cube, blank);
		piece.AddComponent<PuzzlePieceIndex>();
		piece.AddComponent<PuzzlePieceUVDebug>();
		GameObject group = Body(new GameObject("PuzzleGroup"), "PGCP", hits);
		group.AddComponent<PuzzlePieceController>();

		PuzzleGenerator generator = new GameObject("PuzzleGenerator").AddComponent<PuzzleGenerator>();
		generator.puzzlePiece = Engine.Prefab(piece);
		generator.puzzleGroup = Engine.Prefab(group);
		generator.puzzleSize = 3;
		generator.numPuzzleGroups = 6;
		generator.puzzleSideMaterials = new Material[6];
		for (int i = 0; i < 6; i++) generator.puzzleSideMaterials[i] = new Material("side" + i);
		generator.explosionUpwards = 0.5f;
		generator.detonator = new GameObject("Detonator");
		generator.detonator.AddComponent<Detonator>();

		PuzzleObstacleGenerator obstacles = new GameObject("ObstacleGenerator").AddComponent<PuzzleObstacleGenerator>();
		obstacles.transform.position = new Vector3(0, -1, 0);
		obstacles.obstacleLayerOffset = Vector3.up;
		obstacles.obstaclePrefabs = new GameObject[] { Obstacle("Crate", Vector3.one, cube, blank, hits), Obstacle("Beam", new Vector3(0.5f, 0.5f, 2), cube, blank, hits) };

		GameObject radio = Body(Model("Radio", cube, blank), "PGCR", null);
		radio.transform.position = new Vector3(4, 0, 0);
		radio.AddComponent<PuzzleRadio>().clips = new AudioClip[] { Clip("song1", 1), Clip("song2", 1.5f) };
		radio.AddComponent<PuzzleRadioController>();

		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.rotation = Quaternion.Euler(20, 0, 0);
		camera.transform.position = camera.transform.rotation * new Vector3(0, 0, -8);
		camera.AddComponent<Camera>();
		camera.AddComponent<LineRenderer>();
		PuzzleGameCharacterCamera orbit = camera.AddComponent<PuzzleGameCharacterCamera>();
		orbit.target = generator.transform;
		orbit.distance = 8;
		camera.AddComponent<PuzzleObjectSelector>().subject = camera.transform;

		GameObject background = new GameObject("Background");
		background.AddComponent<GUITexture>().texture = new Texture();
		background.AddComponent<PuzzleGameBackground>();
	}

	static GameObject Model(string name, Mesh mesh, Material blank) {
		GameObject model = new GameObject(name);
		model.AddComponent<MeshFilter>().mesh = mesh;
		model.AddComponent<Renderer>().materials = new Material[] { blank, blank, blank, blank, blank, blank };
		return model;
	}

	static GameObject Body(GameObject o, string tag, AudioClip[] hits) {
		o.tag = tag;
		Rigidbody body = o.AddComponent<Rigidbody>();
		body.useGravity = false;
		body.drag = body.angularDrag = 1;
		o.AddComponent<AudioSource>();
		if (hits != null) o.AddComponent<PuzzleColliderAudio>().hitSounds = hits;
		return o;
	}

	static GameObject Obstacle(string name, Vector3 scale, Mesh cube, Material blank, AudioClip[] hits) {
		GameObject obstacle = Body(Model(name, cube, blank), "PGCO", hits);
		obstacle.transform.localScale = scale;
		obstacle.AddComponent<PuzzleObstacleController>();
		return Engine.Prefab(obstacle);
	}

	// A unit cube, a face a material slot in the order that PuzzleGenerator paints: -z, +z, -y, -x, +y, +x.
	static Mesh Cube() {
		Vector3[] normals = { -Vector3.forward, Vector3.forward, -Vector3.up, -Vector3.right, Vector3.up, Vector3.right };
		Mesh mesh = new Mesh();
		mesh.vertices = new Vector3[24];
		mesh.normals = new Vector3[24];
		mesh.tangents = new Vector4[24];
		mesh.uv = new Vector2[24];
		for (int i = 0; i < 24; i++) {
			Vector3 n = normals[i / 4];
			Vector3 t = n.x != 0 ? Vector3.forward : Vector3.right;
			float u = i % 2, v = i / 2 % 2;
			mesh.vertices[i] = 0.5f * n + (u - 0.5f) * t + (v - 0.5f) * Vector3.Cross(n, t);
			mesh.normals[i] = n;
			mesh.tangents[i] = new Vector4(t.x, t.y, t.z, 1);
			mesh.uv[i] = new Vector2(u, v);
		}
		return mesh;
	}

	static AudioClip Clip(string name, float seconds) {
		AudioClip clip = new AudioClip();
		clip.name = name;
		clip.frequency = 44100;
		clip.samples = (int) (seconds * clip.frequency);
		return clip;
	}
}
