// Each job played through the start's levels and the stand-in's loop, as a script would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
	/// <summary>
	/// Receives everything the game writes to the console. Tests search it for log lines such as
	/// "Detonator explodes", "Radio plays" or "GAME FINISHED!".
	/// </summary>
	StringWriter output = new StringWriter();

	/// <summary>
	/// xUnit builds a new instance for every test, so each test starts from the menu on an 800 x
	/// 600 screen. Every click coordinate below assumes that screen size. The assembly attribute
	/// turns off parallel runs because Console, Screen and PuzzleConfig are shared statics.
	/// </summary>
	public GameTests() {
		Console.SetOut(output);
		Screen.width = 800;
		Screen.height = 600;
		PuzzleStart.Begin();
	}

	/// <summary>
	/// Hands the script lines to PuzzleStart.Run one at a time, in the order given.
	/// </summary>
	static void Play(params string[] lines) {
		foreach (string line in lines) PuzzleStart.Run(line);
	}

	/// <summary>
	/// Moves the mouse, lets a frame pass, then presses the button and lets another frame pass. The
	/// button stays held until a later "up" line releases it, which is what lets the drag tests
	/// move the mouse while it is down.
	/// </summary>
	static void Click(int x, int y, int button = 0) {
		Play("mouse " + x + " " + y, "frames 1", "down " + button, "frames 1");
	}

	// The menu's fields and Play Game, as the start lays them out on 800 x 600.
	static void StartGame(int pieces, int size) {
		Click(480, 195);
		Play("up 0", "key backspace", "type " + pieces);
		Click(480, 255);
		Play("up 0", "key backspace", "type " + size);
		Click(400, 354);
		Play("up 0");
	}

	/// <summary>
	/// Collects every live object of type T and casts each one to T.
	/// </summary>
	static T[] Find<T>() where T : UnityEngine.Object {
		return GameObject.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
	}

	static Bounds Box(IEnumerable<Component> parts) {
		// Starts min at 1e9 and max at -1e9 on every axis, so the first renderer sets both
		// corners. An empty input gives a centre at zero and a negative size.
		Vector3 min = Vector3.one * 1e9f, max = -min;
		foreach (Component part in parts) {
			min = Vector3.Min(min, part.renderer.bounds.min);
			max = Vector3.Max(max, part.renderer.bounds.max);
		}
		return new Bounds((min + max) / 2, max - min);
	}

	static IEnumerable<Component> Pieces(Component group) {
		// A group's pieces are its child transforms, and that is what Box bounds when it measures
		// a group.
		return group.transform.Cast<Transform>();
	}

	[Fact]
	public void NumbersTypedInTheMenuReachTheConfigAndOtherTextKeepsTheLast() {
		Click(480, 195);
		Play("up 0", "key backspace", "type 12", "frames 1");
		Assert.Equal(12, PuzzleConfig.numberOfPieces);
		// "x" is not a number, so the config keeps 12.
		Play("type x", "frames 1");
		Assert.Equal(12, PuzzleConfig.numberOfPieces);
		// Three backspaces empty the field and the config still keeps 12. The size, never typed,
		// stays at the menu's starting value of 3.
		Play("key backspace", "key backspace", "key backspace", "frames 1");
		Assert.Equal(12, PuzzleConfig.numberOfPieces);
		Assert.Equal(3, PuzzleConfig.sizeOfPuzzle);
		// The label's rectangle is checked after the screen is resized to 1000 x 500.
		Play("screen 1000 500", "frames 1");
		Assert.Contains("Label [300, 150, 250, 25] Number of Puzzle Pieces: ", Engine.gui);
	}

	[Fact]
	public void PlayLoadsTheGameWithTheTypedValues() {
		StartGame(8, 4);
		Play("frames 1");
		Assert.Equal(1, Application.loadedLevel);
		PuzzleGenerator generator = Find<PuzzleGenerator>().Single();
		Assert.Equal(4, generator.puzzleSize);
		Assert.Equal(8, generator.numPuzzleGroups);
		// Eight groups share the 4 x 4 x 4 = 64 cells.
		Assert.Equal(8, Find<PuzzlePieceController>().Length);
		Assert.Equal(64, Find<PuzzlePieceIndex>().Length);
	}

	[Fact]
	public void ExitEndsTheProgram() {
		// Main reads this script from standard input: press at (400, 444), two frames, then
		// "show". No "gui " line may appear after the quit.
		Console.SetIn(new StringReader("mouse 400 444\ndown 0\nframes 1\nframes 1\nshow\n"));
		PuzzleStart.Main();
		Assert.True(Engine.quit);
		Assert.DoesNotContain("gui ", output.ToString());
	}

	[Fact]
	public void TheCubeIsCutIntoWholePiecesPaintedOutsideAndCentred() {
		StartGame(8, 4);
		Play("frames 1");
		PuzzlePieceIndex[] pieces = Find<PuzzlePieceIndex>();
		// For coordinates 0 to 3, x*16 + y*4 + z is unique; for example, (1, 2, 3) gives 27. So 64
		// distinct keys mean each cell appears exactly once.
		Assert.Equal(64, pieces.Select(p => p.x * 16 + p.y * 4 + p.z).Distinct().Count());
		foreach (PuzzlePieceController group in Find<PuzzlePieceController>()) {
			List<PuzzlePieceIndex> cells = pieces.Where(p => p.transform.parent == group.transform).ToList();
			List<PuzzlePieceIndex> reached = cells.Take(1).ToList();
			// Flood fill. The list grows while it is being walked, adding cells at Manhattan
			// distance 1 from a reached cell. If it reaches every cell, the group is one
			// face-connected piece.
			for (int i = 0; i < reached.Count; i++) {
				reached.AddRange(cells.Where(c => !reached.Contains(c) && Math.Abs(c.x - reached[i].x) + Math.Abs(c.y - reached[i].y) + Math.Abs(c.z - reached[i].z) == 1).ToList());
			}
			Assert.Equal(cells.Count, reached.Count);
		}

		PuzzleEndListener listener = Find<PuzzleEndListener>().Single();
		// The cell at (0, 0, 0) hangs under the listener's object.
		Assert.Equal(listener.transform, pieces.Single(p => p.x + p.y + p.z == 0).transform.parent);
		Assert.Equal(64, listener.elements.Length);
		// puzzleBounds is private, so it is read through reflection.
		Vector3 bounds = (Vector3) typeof(PuzzleEndListener).GetField("puzzleBounds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(listener);
		Assert.Equal(new Vector3(4.3f, 4.3f, 4.3f), bounds);

		// The start's cube has its faces in slots -z, +z, -y, -x, +y, +x; PuzzleGenerator paints
		// sides 4, 5, 2, 0, 3, 1 on them.
		Vector3[] normals = { -Vector3.forward, Vector3.forward, -Vector3.up, -Vector3.right, Vector3.up, Vector3.right };
		int[] sides = { 4, 5, 2, 0, 3, 1 };
		List<float> uv = new List<float>();
		foreach (PuzzlePieceIndex p in pieces) {
			Mesh mesh = p.GetComponent<MeshFilter>().mesh;
			for (int k = 0; k < 6; k++) {
				float depth = Vector3.Dot(new Vector3(p.x, p.y, p.z), normals[k]);
				// depth is the cell's coordinate along the face normal. Negative-side faces are
				// outer at depth 0, and the +z, +y and +x slots (k = 1, 4, 5) are outer at depth
				// 3. Example: p = (3, 0, 1) with k = 5 gives depth 3, outer, so side1. With k = 3
				// it gives depth -3, so blank.
				bool outer = depth == (k > 3 || k == 1 ? 3 : 0);
				Assert.Equal(outer ? "side" + sides[k] : "blank", p.renderer.materials[k].name);
				if (!outer) continue;
				// Uv entries 4k to 4k+3 belong to face k. Each outer face spans a quarter of the
				// texture, 1/4 for a size-4 cube.
				Assert.Equal(0.25f, Math.Abs(mesh.uv[4 * k + 1].x - mesh.uv[4 * k].x), 4);
				Assert.Equal(0.25f, Math.Abs(mesh.uv[4 * k + 2].y - mesh.uv[4 * k].y), 4);
				for (int i = 4 * k; i < 4 * k + 4; i++) uv.AddRange(new float[] { mesh.uv[i].x, mesh.uv[i].y });
			}
		}
		// Across all outer faces, the uvs together cover exactly 0 to 1.
		Assert.Equal(0, uv.Min(), 4);
		Assert.Equal(1, uv.Max(), 4);
		Assert.Equal(Vector3.zero, Box(pieces).center);
	}

	[Fact]
	public async Task MorePiecesThanCellsGiveEveryCellItsOwnPiece() {
		// 30 pieces cannot fit 27 cells. The run is given ten seconds so that a hang fails the
		// test instead of blocking it.
		await Task.Run(() => { StartGame(30, 3); Play("frames 1"); }).WaitAsync(TimeSpan.FromSeconds(10));
		Assert.Equal(27, Find<PuzzlePieceController>().Length);
		Assert.Equal(27, Find<PuzzlePieceIndex>().Length);
	}

	[Fact]
	public void TheGroupsFlyFromTheDetonatorAfterTheTimer() {
		// Play Game without typing uses the config's current values.
		Click(400, 354);
		Play("up 0", "frames 100");
		PuzzleGenerator generator = Find<PuzzleGenerator>().Single();
		Rigidbody[] groups = Find<PuzzlePieceController>().Select(g => g.rigidbody).ToArray();
		Assert.All(groups, g => Assert.Equal(Vector3.zero, g.velocity));
		Assert.DoesNotContain("Detonator explodes", output.ToString());
		// The explosion is logged on frame 101, exactly once, at the origin.
		Play("frames 1");
		Assert.Single(output.ToString().Split('\n'), line => line.StartsWith("Detonator explodes at (0.00, 0.00, 0.00)"));
		foreach (Rigidbody g in groups) {
			// The direction runs from the detonator to the group's centre and is lifted by
			// explosionUpwards. Each group's velocity must point along it.
			Vector3 away = Box(Pieces(g)).center - generator.detonator.transform.position + Vector3.up * generator.explosionUpwards;
			Assert.True(Vector3.Dot(g.velocity, away) > 0);
		}
	}

	[Fact]
	public void ObstaclesStandInShrinkingRingsUnderTheirGenerator() {
		Click(400, 354);
		Play("up 0", "frames 1");
		PuzzleObstacleGenerator rings = Find<PuzzleObstacleGenerator>().Single();
		PuzzleObstacleController[] obstacles = Find<PuzzleObstacleController>();
		int placed = 0;
		for (int i = 0; i < rings.obstacleLayers; i++) {
			// Layer i's centre is the generator's position plus the circle offset plus i layer
			// offsets. Obstacles are assigned to a layer by matching y within 1e-4.
			Vector3 centre = rings.transform.position + rings.obstacleCircleOffset + i * rings.obstacleLayerOffset;
			PuzzleObstacleController[] layer = obstacles.Where(o => Math.Abs(o.transform.position.y - centre.y) < 1e-4).ToArray();
			float share = Mathf.Pow(rings.obstacleLayerNumberRatio, i);
			// The count scales by obstacleLayerNumberRatio^i. For example, with a ratio of 0.8,
			// layer 2 gets 0.64 of the min and max counts.
			Assert.InRange(layer.Length, Mathf.Floor(rings.obstacleMinNumber * share), rings.obstacleMaxNumber * share);
			foreach (PuzzleObstacleController o in layer) {
				Assert.Equal(rings.transform, o.transform.parent);
				Assert.Equal(rings.obstacleCircleRadius * Mathf.Pow(rings.obstacleLayerRadiusRatio, i), Vector3.Distance(o.transform.position, centre), 3);
				// Beams have their height halved before the 0.2 to 1 range check.
				Assert.InRange(o.transform.localScale.y / (o.gameObject.name == "Beam(Clone)" ? 0.5f : 1), 0.2f, 1);
			}
			placed += layer.Length;
		}
		// Every obstacle must belong to some layer.
		Assert.Equal(obstacles.Length, placed);
	}

	[Fact]
	public void DraggingPushesAndSpinsTheGrabbedGroupWithinReach() {
		Click(400, 354);
		Play("up 0", "frames 1");
		// Gravity is switched on for every group so the test can see the grab turn it off.
		foreach (PuzzlePieceController g in Find<PuzzlePieceController>()) g.rigidbody.useGravity = true;
		LineRenderer line = Camera.main.GetComponent<LineRenderer>();
		Click(400, 300);
		RaycastHit hit;
		// The test casts its own ray from the mouse to learn which group and which face normal
		// were hit.
		Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit);
		Rigidbody group = hit.transform.rigidbody;
		Play("mouse 450 300", "frames 1");
		Assert.False(group.useGravity);
		Assert.Equal(new float[] { 10, 5, 5 }, new float[] { group.mass, group.drag, group.angularDrag });
		Assert.True(line.enabled);
		Assert.Equal(Camera.main.transform.position, line.positions[0]);
		// A zero cross product means the velocity is parallel to the normal. The negative dot
		// product means it points into the hit face.
		Assert.Equal(0, Vector3.Cross(group.velocity, hit.normal).magnitude, 4);
		Assert.True(Vector3.Dot(group.velocity, hit.normal) < 0);
		Play("up 0", "frames 1");
		Assert.False(line.enabled);

		// Dragging with button 2 spins the group instead of pushing it.
		Click(400, 300, 2);
		Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit);
		Play("mouse 450 300", "frames 1", "up 2");
		Assert.NotEqual(Vector3.zero, hit.transform.rigidbody.angularVelocity);

		// With a reach of 1, nothing under the cursor is close enough, so the line stays off.
		Camera.main.GetComponent<PuzzleObjectSelector>().subjectControlDistance = 1;
		Click(400, 300);
		Assert.False(line.enabled);
	}

	[Fact]
	public void GAndFToggleGravityAndFreezeOnTheGrabbedObjectOnly() {
		Click(400, 354);
		Play("up 0", "frames 1");
		Rigidbody radio = Find<PuzzleRadio>().Single().rigidbody;
		// The radio sits under screen point (660, 300).
		Click(660, 300);
		Play("key g", "key f", "frames 1");
		Assert.True(radio.useGravity);
		Assert.Equal(RigidbodyConstraints.FreezeAll, radio.constraints);
		Play("key g", "key f", "frames 1");
		Assert.False(radio.useGravity);
		Assert.Equal(RigidbodyConstraints.None, radio.constraints);
		// After release, "g" no longer changes the radio.
		Play("up 0", "frames 1", "key g", "frames 1");
		Assert.False(radio.useGravity);
	}

	[Fact]
	public void TheRadioPlaysItsClipsInTurnAndXSwitchesItOffAndOn() {
		Click(400, 354);
		Play("up 0", "frames 1");
		AudioSource radio = Find<PuzzleRadio>().Single().audio;
		Click(660, 300);
		Play("key x", "frames 2");
		Assert.False(radio.isPlaying);
		Play("key x", "frames 1", "up 0", "frames 150");
		Assert.True(radio.isPlaying);
		string[] played = output.ToString().Split('\n').Where(l => l.StartsWith("Radio plays")).ToArray();
		// The two clips alternate: song1, song2, song1, song2.
		Assert.Equal(new string[] { "Radio plays song1", "Radio plays song2", "Radio plays song1", "Radio plays song2" }, played.Take(4));

		// A second radio with the same clips must get through a frame without throwing.
		new GameObject("Mute").AddComponent<PuzzleRadio>().clips = radio.GetComponent<PuzzleRadio>().clips;
		Play("frames 1");
	}

	[Fact]
	public void OnlyAHardKnockPlaysAHitSound() {
		Click(400, 354);
		Play("up 0", "frames 1");
		Transform piece = Find<PuzzlePieceIndex>()[0].transform;
		PuzzleObstacleController[] obstacles = Find<PuzzleObstacleController>();
		obstacles[0].transform.position = piece.position;
		obstacles[0].rigidbody.velocity = Vector3.right * 5;
		Play("frames 1");
		Assert.DoesNotContain("plays hit", output.ToString());
		obstacles[1].transform.position = piece.position;
		obstacles[1].rigidbody.velocity = Vector3.right * 20;
		Play("frames 1");
		Assert.Matches("PuzzleGroup\\(Clone\\) plays hit[12]", output.ToString());
	}

	[Fact]
	public void TheCameraTurnsWithPitchClampedZoomsWithinLimitsHoldsAndLeaves() {
		Click(400, 354);
		Play("up 0", "frames 1");
		Transform camera = Camera.main.transform;
		// Button 1 drags the view. Moving from (400, 300) to (500, 0) yields yaw 50 and pitch 340,
		// that is -20.
		Click(400, 300, 1);
		Play("mouse 500 0", "frames 1");
		Assert.Equal(50, camera.eulerAngles.y, 2);
		Assert.Equal(340, camera.eulerAngles.x, 2);
		// Huge scrolls clamp the camera's distance from the origin to 2 going in and 20 going out.
		Play("up 1", "scroll 1000", "frames 1");
		Assert.Equal(2, camera.position.magnitude, 4);
		Play("scroll -1000", "frames 1");
		Assert.Equal(20, camera.position.magnitude, 4);
		// After "c", a further drag leaves the yaw at 50.
		Play("key c", "frames 1");
		Click(300, 300, 1);
		Play("mouse 200 300", "frames 1", "up 1");
		Assert.Equal(50, camera.eulerAngles.y, 2);
		Play("key escape", "frames 1");
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void TheBackgroundFillsTheScreenAfterAResize() {
		Click(400, 354);
		Play("up 0", "screen 1024 768", "frames 1");
		// The background's pixel inset follows the new screen size.
		Assert.Equal("[0, 0, 1024, 768]", Find<GUITexture>().Single().pixelInset.ToString());
	}

	[Fact]
	public void AWholeCubeFinishesAfterTheStartDelayWithADraggableWindow() {
		// A single piece is already a whole cube. The finish appears only on frame 121, and the
		// label reports 2.4 seconds.
		StartGame(1, 3);
		Play("frames 120");
		Assert.DoesNotContain("GAME FINISHED!", output.ToString());
		Play("frames 1");
		Assert.Contains("GAME FINISHED!", output.ToString());
		Assert.Contains("Label [340, 528, 150, 20] Time:2.4 Sec(s)", Engine.gui);
		Click(330, 515);
		Play("mouse 430 415", "frames 1", "up 0", "frames 1");
		Assert.Contains("Button [454, 450, 100, 20] Ok", Engine.gui);
		Click(500, 460);
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void APieceOutsideTheWidenedBoxKeepsTheGameGoing() {
		Click(400, 354);
		Play("up 0", "frames 1");
		// Turning off the explosion keeps the pieces where the start put them.
		Find<PuzzleGenerator>().Single().willExplode = false;
		Transform piece = Find<PuzzlePieceIndex>().First(p => p.x == 2).transform;
		// A shift of 0.06 puts the x = 2 piece outside the widened box. Moving it back by 0.02
		// leaves it 0.04 out, which still fits.
		piece.position += Vector3.right * 0.06f;
		Play("frames 130");
		Assert.DoesNotContain("GAME FINISHED!", output.ToString());
		piece.position -= Vector3.right * 0.02f;
		Play("frames 6");
		Assert.Contains("GAME FINISHED!", output.ToString());
	}

	[Fact]
	public void GizmosDrawTheBoxAxesTheRingsAndTheUVRays() {
		Click(400, 354);
		// "show" prints the gizmo lines into Engine.gizmos.
		Play("up 0", "frames 1", "show");
		// Red, green and blue edges run along x, y and z from the corner at -1.6 of the default
		// 3-cube.
		Assert.Contains("RGB(1, 0, 0) line (-1.60, -1.60, -1.60) to (1.60, -1.60, -1.60)", Engine.gizmos);
		Assert.Contains("RGB(0, 1, 0) line (-1.60, -1.60, -1.60) to (-1.60, 1.60, -1.60)", Engine.gizmos);
		Assert.Contains("RGB(0, 0, 1) line (-1.60, -1.60, -1.60) to (-1.60, -1.60, 1.60)", Engine.gizmos);
		Assert.Contains("RGB(1, 1, 1) sphere (0.00, -1.00, 0.00) radius 10", Engine.gizmos);
		Assert.Contains("RGB(1, 1, 1) sphere (0.00, 0.00, 0.00) radius 8", Engine.gizmos);
		Assert.Contains(Engine.gizmos, g => g.StartsWith("RGB(1, 1, 1) sphere (0.00, 1.00, 0.00) radius 6.4"));
		Assert.Contains("RGB(1, 0, 0) sphere (0.00, -1.00, 0.00) radius 2", Engine.gizmos);
		// 27 pieces times 24 rays each, as many rays as a piece has uv entries across its six
		// faces.
		Assert.Equal(27 * 24, Engine.gizmos.Count(g => g.Contains(" ray ")));
	}
}
