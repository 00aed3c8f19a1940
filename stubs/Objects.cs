// Stand-in for part of the Unity engine (UnityEngine, 4.x API): objects, components, meshes, plain
// physics, the camera and sound sources, as far as the game's scripts and the start call them.
// Nothing is drawn and no sound is heard; Engine.cs runs the loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;

		public static implicit operator bool(Object o) { return o != null; }

		public static void DontDestroyOnLoad(Object target) { ((GameObject) target).kept = true; }

		// Live objects only: prefabs are not found.
		public static Object[] FindObjectsOfType(Type type) {
			List<Object> found = new List<Object>();
			foreach (GameObject o in Engine.objects) {
				if (type.IsInstanceOfType(o)) found.Add(o);
				found.AddRange(o.components.FindAll(type.IsInstanceOfType));
			}
			return found.ToArray();
		}

		// Copies the hierarchy and its components' fields; references inside it point at the copies,
		// arrays are copied and each copy owns its mesh. The copies wake at once.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = Copy((GameObject) original, copies);
			copy.name += "(Clone)";
			copy.transform.localPosition = position;
			copy.transform.localRotation = rotation;
			foreach (KeyValuePair<Object, Object> pair in copies) {
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, copies);
			}
			foreach (Object c in copies.Values) {
				if (c is Component) Engine.Awake((Component) c);
			}
			return copy;
		}

		static GameObject Copy(GameObject original, Dictionary<Object, Object> copies) {
			GameObject copy = new GameObject(original.name);
			copy.tag = original.tag;
			copies[original] = copy;
			Transform from = original.transform, to = copy.transform;
			copies[from] = to;
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			for (int i = 1; i < original.components.Count; i++) {
				copies[original.components[i]] = copy.Add(original.components[i].GetType());
			}
			foreach (Transform child in from) Copy(child.gameObject, copies).transform.Attach(to);
			return copy;
		}

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> copies) {
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object value = f.GetValue(from);
					Object copy;
					if (value is Mesh) value = ((Mesh) value).Copy();
					else if (value is Array) value = ((Array) value).Clone();
					else if (value is Object && copies.TryGetValue((Object) value, out copy)) value = copy;
					f.SetValue(to, value);
				}
			}
		}
	}

	public sealed class GameObject : Object {
		public string tag = "Untagged";
		internal List<Component> components = new List<Component>();
		internal bool kept;

		public GameObject(string name) {
			this.name = name;
			Add(typeof(Transform));
			Engine.objects.Add(this);
		}

		public Transform transform { get { return (Transform) components[0]; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public T GetComponent<T>() where T : Component { return (T) components.Find(c => c is T); }

		public T AddComponent<T>() where T : Component {
			T c = (T) Add(typeof(T));
			Engine.Awake(c);
			return c;
		}

		internal Component Add(Type type) {
			Component c = (Component) Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public static GameObject Find(string name) { return Engine.objects.Find(o => o.name == name); }
	}

	public class Component : Object {
		internal bool awake, started;

		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public string tag { get { return gameObject.tag; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class MonoBehaviour : Component {
	}

	// Local position, rotation and scale under the parent; the world ones are worked out from them.
	public class Transform : Component, IEnumerable {
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		Transform parentTransform;
		List<Transform> children = new List<Transform>();

		// Setting the parent keeps the world position and rotation.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				Attach(value);
				position = p;
				rotation = r;
			}
		}

		internal void Attach(Transform value) {
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = value;
			if (value != null) value.children.Add(this);
		}

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public void Translate(Vector3 translation) { position += rotation * translation; }

		public Vector3 TransformPoint(Vector3 p) {
			p = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentTransform == null ? p : parentTransform.TransformPoint(p);
		}

		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		public Vector3 InverseTransformPoint(Vector3 p) {
			if (parentTransform != null) p = parentTransform.InverseTransformPoint(p);
			p = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
		}

		public IEnumerator GetEnumerator() { return children.GetEnumerator(); }
	}

	public class Mesh : Object {
		public Vector3[] vertices, normals;
		public Vector4[] tangents;
		public Vector2[] uv;

		public int vertexCount { get { return vertices.Length; } }

		public Bounds bounds {
			get {
				Bounds b = new Bounds(vertices[0], Vector3.zero);
				foreach (Vector3 v in vertices) b = b.Encapsulate(new Bounds(v, Vector3.zero));
				return b;
			}
		}

		internal Mesh Copy() {
			Mesh copy = (Mesh) MemberwiseClone();
			copy.vertices = (Vector3[]) vertices.Clone();
			copy.normals = (Vector3[]) normals.Clone();
			copy.tangents = (Vector4[]) tangents.Clone();
			copy.uv = (Vector2[]) uv.Clone();
			return copy;
		}
	}

	public class MeshFilter : Component {
		public Mesh mesh;
	}

	public class Material : Object {
		public Material(string name) { this.name = name; }
	}

	public class Texture : Object {
	}

	public class Renderer : Component {
		Material[] slots = new Material[0];

		// Handed out and taken as copies: a change counts once it is set back.
		public Material[] materials {
			get { return (Material[]) slots.Clone(); }
			set { slots = (Material[]) value.Clone(); }
		}

		// The world box around the corners of the mesh's box.
		public Bounds bounds {
			get {
				Bounds local = GetComponent<MeshFilter>().mesh.bounds;
				Bounds world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
				for (int i = 0; i < 8; i++) {
					Vector3 corner = Vector3.Scale(local.extents, new Vector3(i % 2 * 2 - 1, i / 2 % 2 * 2 - 1, i / 4 * 2 - 1));
					world = world.Encapsulate(new Bounds(transform.TransformPoint(local.center + corner), Vector3.zero));
				}
				return world;
			}
		}
	}

	public class LineRenderer : Component {
		public bool enabled = true;
		public Vector3[] positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class GUITexture : Component {
		public Texture texture;
		public Rect pixelInset;
	}

	public class AudioClip : Object {
		public int frequency, samples;

		public float length { get { return (float) samples / frequency; } }
	}

	// No sound device: a clip plays for its length in game time, and each start prints its name.
	public class AudioSource : Component {
		public AudioClip clip;
		float end;

		public bool isPlaying { get { return Time.now < end; } }

		public void Play() {
			end = Time.now + clip.length;
			Console.WriteLine(gameObject.name + " plays " + clip.name);
		}

		public void Stop() { end = 0; }

		public void PlayOneShot(AudioClip shot) { Console.WriteLine(gameObject.name + " plays " + shot.name); }
	}

	public class Camera : Component {
		public static Camera main {
			get {
				GameObject o = Engine.objects.Find(g => g.tag == "MainCamera");
				return o == null ? null : o.GetComponent<Camera>();
			}
		}

		// A perspective of 60 degrees from the bottom of the screen to its top.
		public Ray ScreenPointToRay(Vector3 p) {
			float h = Mathf.Tan(30 * Mathf.Deg2Rad);
			Vector3 d = new Vector3((2 * p.x / Screen.width - 1) * h * Screen.width / Screen.height, (2 * p.y / Screen.height - 1) * h, 1);
			return new Ray(transform.position, transform.rotation * d);
		}
	}

	public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

	// Forces change the velocities at once by force / mass x dt; Physics.Step moves the bodies.
	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity, inertiaTensor = Vector3.one;
		public float mass = 1, drag, angularDrag = 0.05f;
		public bool useGravity = true, freezeRotation;
		public RigidbodyConstraints constraints;

		public void AddForce(Vector3 force) { velocity += force / mass * Time.deltaTime; }

		public void AddTorque(Vector3 torque) { angularVelocity += torque / mass * Time.deltaTime; }

		// From the explosion to the body's centre, lifted by upwards, fading to nothing at the radius.
		public void AddExplosionForce(float force, Vector3 explosion, float radius, float upwards) {
			List<Bounds> boxes;
			Vector3 centre = transform.position;
			if (Physics.Boxes().TryGetValue(this, out boxes)) {
				Bounds all = boxes[0];
				foreach (Bounds b in boxes) all = all.Encapsulate(b);
				centre = all.center;
			}
			float distance = Vector3.Distance(centre, explosion);
			if (distance < radius) {
				AddForce((centre - explosion + Vector3.up * upwards).normalized * force * (1 - distance / radius));
			}
		}
	}

	public class Collision {
		public Vector3 relativeVelocity;
	}

	public struct RaycastHit {
		public Vector3 point, normal;
		public Transform transform;
	}

	// Plain physics: velocities, gravity, drag and FreezeAll; no collision response and no ground.
	public static class Physics {
		static HashSet<Tuple<Rigidbody, Rigidbody>> touching = new HashSet<Tuple<Rigidbody, Rigidbody>>();

		// The nearest renderer box; the hit's transform is that of the body above it where there is one.
		public static bool Raycast(Ray ray, out RaycastHit hit) {
			hit = new RaycastHit();
			float nearest = float.MaxValue, distance;
			Vector3 normal;
			foreach (Renderer r in Engine.Live<Renderer>()) {
				if (r.bounds.IntersectRay(ray, out distance, out normal) && distance < nearest) {
					nearest = distance;
					hit.point = ray.origin + ray.direction * distance;
					hit.normal = normal;
					Rigidbody body = BodyOf(r.transform);
					hit.transform = body ? body.transform : r.transform;
				}
			}
			return nearest < float.MaxValue;
		}

		static Rigidbody BodyOf(Transform t) {
			for (; t != null; t = t.parent) {
				if (t.rigidbody) return t.rigidbody;
			}
			return null;
		}

		// The renderer boxes of each body: those on it and below it.
		internal static Dictionary<Rigidbody, List<Bounds>> Boxes() {
			Dictionary<Rigidbody, List<Bounds>> boxes = new Dictionary<Rigidbody, List<Bounds>>();
			foreach (Renderer r in Engine.Live<Renderer>()) {
				Rigidbody body = BodyOf(r.transform);
				if (body == null) continue;
				if (!boxes.ContainsKey(body)) boxes[body] = new List<Bounds>();
				boxes[body].Add(r.bounds);
			}
			return boxes;
		}

		// Moves the bodies by their velocities; two bodies whose renderers start to overlap both get
		// OnCollisionEnter with their relative velocity.
		internal static void Step() {
			float dt = Time.deltaTime;
			foreach (Rigidbody b in Engine.Live<Rigidbody>()) {
				if (b.constraints == RigidbodyConstraints.FreezeAll) {
					b.velocity = b.angularVelocity = Vector3.zero;
					continue;
				}
				if (b.useGravity) b.velocity += Vector3.up * -9.81f * dt;
				b.velocity *= Math.Max(0, 1 - b.drag * dt);
				b.angularVelocity *= Math.Max(0, 1 - b.angularDrag * dt);
				b.transform.position += b.velocity * dt;
				if (!b.freezeRotation) {
					b.transform.rotation = Quaternion.AngleAxis(b.angularVelocity.magnitude * dt * Mathf.Rad2Deg, b.angularVelocity) * b.transform.rotation;
				}
			}
			Dictionary<Rigidbody, List<Bounds>> boxes = Boxes();
			List<Rigidbody> bodies = new List<Rigidbody>(boxes.Keys);
			for (int i = 0; i < bodies.Count; i++) {
				for (int j = i + 1; j < bodies.Count; j++) {
					Rigidbody a = bodies[i], b = bodies[j];
					Tuple<Rigidbody, Rigidbody> pair = Tuple.Create(a, b);
					if (!Overlap(boxes[a], boxes[b])) {
						touching.Remove(pair);
					} else if (touching.Add(pair)) {
						Engine.Send(a.gameObject, "OnCollisionEnter", new Collision { relativeVelocity = a.velocity - b.velocity });
						Engine.Send(b.gameObject, "OnCollisionEnter", new Collision { relativeVelocity = b.velocity - a.velocity });
					}
				}
			}
		}

		static bool Overlap(List<Bounds> a, List<Bounds> b) {
			foreach (Bounds x in a) {
				foreach (Bounds y in b) {
					if (x.Intersects(y)) return true;
				}
			}
			return false;
		}
	}
}
