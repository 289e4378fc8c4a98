// Stand-in for the Unity engine (not Unity): only the members that the scripts, the example and the tests
// call. Engine.Frame runs one frame for the host; Engine.Reset empties the world. No rendering or sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

public struct Vector2 {
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
}

public struct Vector3 {
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public static Vector3 forward => new Vector3(0, 0, 1);
	public float this[int i] => i == 0 ? x : i == 1 ? y : z;
	public float sqrMagnitude => x * x + y * y + z * z;
	public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
}

public struct Quaternion {
	public float x, y, z, w;
	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static Quaternion identity => new Quaternion(0, 0, 0, 1);
	static Quaternion axis(float deg, float ax, float ay, float az) {
		float h = deg * MathF.PI / 360, s = MathF.Sin(h);
		return new Quaternion(ax * s, ay * s, az * s, MathF.Cos(h));
	}
	// Unity's order: z, then x, then y
	internal static Quaternion euler(float x, float y, float z) => axis(y, 0, 1, 0) * axis(x, 1, 0, 0) * axis(z, 0, 0, 1);
	public static Quaternion operator *(Quaternion a, Quaternion b) {
		return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
	}
	public static Vector3 operator *(Quaternion q, Vector3 v) {
		Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
		return new Vector3(r.x, r.y, r.z);
	}
}

public struct Color {
	public float r, g, b, a;
	public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public static Color red => new Color(1, 0, 0, 1);
	public static Color green => new Color(0, 1, 0, 1);
	public static Color yellow => new Color(1, 0.92f, 0.016f, 1);
}

public struct Ray {
	public Vector3 origin, direction;
	public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
}

public struct RaycastHit {
	public Vector3 point;
	public Transform transform;
}

public struct Touch {
	public Vector2 position;
	public TouchPhase phase;
}

public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
public enum KeyCode { Escape = 27 }
public enum RuntimePlatform { WindowsEditor = 7, Android = 11 }
public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

public class WaitForSeconds {
	internal float seconds;
	public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

// 入力はホストが設定する
public static class Input {
	public static Touch[] touches = new Touch[0];
	public static List<KeyCode> keys = new List<KeyCode>();
	public static int touchCount => touches.Length;
	public static Touch GetTouch(int i) => touches[i];
	public static bool GetKey(KeyCode key) => keys.Contains(key);
}

public static class Application {
	public static RuntimePlatform platform;
	public static string loadedLevelName;
	// シーンは読まず、名前だけ記録する
	public static void LoadLevel(string name) { loadedLevelName = name; }
}

public static class Time {
	/// <summary>
	/// Every frame lasts exactly 0.02 s here, unlike Unity, where deltaTime is the measured length
	/// of the last frame.
	/// </summary>
	public static float deltaTime => 0.02f;
	public static float time { get; internal set; }
}

public static class PlayerPrefs {
	/// <summary>
	/// Prefs live only in memory and Engine.Reset clears them, unlike Unity, which keeps
	/// PlayerPrefs between runs.
	/// </summary>
	internal static Dictionary<string, int> ints = new Dictionary<string, int>();
	public static int GetInt(string key, int defaultValue) => ints.TryGetValue(key, out int v) ? v : defaultValue;
	public static void SetInt(string key, int value) { ints[key] = value; }
}

public static class Random {
	static System.Random rnd = new System.Random();
	public static int Range(int min, int max) => rnd.Next(min, max);
}

public static class Physics {
	// 最も近い、マスクのレイヤーにある BoxCollider に当てる
	public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask) {
		hit = new RaycastHit();
		// A ray that starts inside a box hits it at distance 0 here, unlike Unity, whose Raycast
		// does not report colliders the ray starts inside.
		foreach (BoxCollider c in Engine.colliders().OfType<BoxCollider>()) {
			if ((layerMask & 1 << c.gameObject.layer) == 0) continue;
			float t0 = 0, t1 = distance;
			Vector3 lo = c.min, hi = c.max;
			for (int i = 0; i < 3 && t0 <= t1; i++) {
				float d = ray.direction[i], o = ray.origin[i];
				if (d == 0) { if (o < lo[i] || o > hi[i]) t0 = t1 + 1; continue; }
				float a = (lo[i] - o) / d, b = (hi[i] - o) / d;
				t0 = Math.Max(t0, Math.Min(a, b));
				t1 = Math.Min(t1, Math.Max(a, b));
			}
			if (t0 > t1) continue;
			distance = t0;
			hit.point = ray.origin + ray.direction * t0;
			hit.transform = c.transform;
		}
		return hit.transform != null;
	}
}

public class Object {
	public virtual string name { get; set; }
	public static void Destroy(Object obj, float t = 0) { Engine.destroys.Add((obj, Time.time + t)); }
	public static Object[] FindObjectsOfType(Type type) => Engine.components().Where(type.IsInstanceOfType).ToArray();
}

public class GameObject : Object {
	public string tag = "Untagged";
	public int layer;
	internal List<Component> components = new List<Component>();
	public GameObject(string name) { this.name = name; AddComponent<Transform>(); Engine.objects.Add(this); }
	public Transform transform => (Transform)components[0];
	public T AddComponent<T>() where T : Component, new() { T c = new T(); c.gameObject = this; components.Add(c); return c; }
	public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
	public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);
	public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
	public Animation animation => GetComponent<Animation>();
	public Collider collider => GetComponent<Collider>();
	public AudioSource audio => GetComponent<AudioSource>();
	public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
	public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name);
	public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(g => g.tag == tag);
	// 無効なスクリプトにも届く
	public void SendMessage(string methodName, object value) {
		// A message that no component handles is dropped silently here, whereas Unity's default
		// SendMessage logs an error when nothing receives it.
		foreach (Component c in components.ToArray()) Engine.call(c, methodName, value);
	}
}

public class Component : Object {
	public GameObject gameObject { get; internal set; }
	public override string name { get => gameObject.name; set => gameObject.name = value; }
	public string tag => gameObject.tag;
	public Transform transform => gameObject.transform;
	public Component GetComponent(Type type) => gameObject.GetComponent(type);
	public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
	public Animation animation => gameObject.animation;
	public Collider collider => gameObject.collider;
	public AudioSource audio => gameObject.audio;
	public ParticleSystem particleSystem => gameObject.particleSystem;
}

public class Behaviour : Component {
	public bool enabled = true;
}

public class MonoBehaviour : Behaviour {
	internal bool started;
}

// 位置と回転はワールド座標のまま持つ（親は動かさない）
public class Transform : Component {
	public Vector3 position;
	public Quaternion rotation = Quaternion.identity;
	public Transform parent;
	public Transform root => parent == null ? this : parent.root;
	public Vector3 forward => rotation * Vector3.forward;
	public void LookAt(Vector3 target) {
		Vector3 f = target - position;
		rotation = Quaternion.euler(-MathF.Atan2(f.y, MathF.Sqrt(f.x * f.x + f.z * f.z)) * 180 / MathF.PI, MathF.Atan2(f.x, f.z) * 180 / MathF.PI, 0);
	}
	public void Rotate(float x, float y, float z) { rotation = rotation * Quaternion.euler(x, y, z); }
}

// 平行投影: 1 ユニット = 100 ポイント、カメラの位置から +z を向く
public class Camera : Behaviour {
	public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
	public Ray ScreenPointToRay(Vector3 position) => new Ray(transform.position + position * 0.01f, Vector3.forward);
}

// 回転は無視した軸並行の箱
public class Collider : Component {
	public bool enabled = true;
	public Vector3 center, size = new Vector3(1, 1, 1);
	internal Vector3 min => transform.position + center - size * 0.5f;
	internal Vector3 max => transform.position + center + size * 0.5f;
}

public class BoxCollider : Collider { }

// 足元が原点、地面は y = 0
public class CharacterController : Collider {
	public CharacterController() { center = new Vector3(0, 1, 0); size = new Vector3(1, 2, 1); }
	public bool isGrounded => transform.position.y <= 0;
	/// <summary>
	/// Move only stops at y = 0 and passes through every other collider, unlike Unity's
	/// CharacterController, which is blocked by colliders. isGrounded here reads the height, not
	/// the last Move's contact.
	/// </summary>
	public void Move(Vector3 motion) {
		Vector3 p = transform.position + motion;
		if (p.y < 0) p.y = 0;
		transform.position = p;
	}
}

public class AnimationState {
	public WrapMode wrapMode;
	public float speed = 1;
}

// 一度に一つの状態だけを再生する。Loop 以外は長さ 1 秒で終わる
public class Animation : Behaviour {
	Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
	public string playing;	// for the host
	float time;
	public AnimationState this[string name] {
		get { if (!states.ContainsKey(name)) states[name] = new AnimationState(); return states[name]; }
	}
	public void Play(string name) { if (playing != name) time = 0; playing = name; }
	/// <summary>
	/// CrossFade switches at once and ignores fadeLength, unlike Unity, which blends the two states
	/// over that time.
	/// </summary>
	public void CrossFade(string name, float fadeLength = 0.3f) { Play(name); }
	public bool IsPlaying(string name) => playing == name;
	internal void advance() {
		if (playing == null) return;
		time += Time.deltaTime * this[playing].speed;
		if (this[playing].wrapMode != WrapMode.Loop && time >= 1) playing = null;
	}
}

public class AudioClip : Object { }

public class AudioSource : Behaviour {
	public List<AudioClip> played = new List<AudioClip>();	// 鳴らしたもの、ホストが読む
	public void PlayOneShot(AudioClip clip) { played.Add(clip); }
}

public class TextMesh : Component {
	public string text = "";
}

public class ParticleSystem : Component {
	public float startSpeed, emissionRate;
	public Color startColor;
	public bool enableEmission = true, isPlaying;
	/// <summary>
	/// Play only sets a flag and nothing emits or moves particles; isPlaying never turns false
	/// again, unlike Unity, where it does once the system stops.
	/// </summary>
	public void Play() { isPlaying = true; }
}

// Unity のプレイヤーループの代わり
public static class Engine {
	internal static List<GameObject> objects = new List<GameObject>();
	internal static List<(Object obj, float due)> destroys = new List<(Object, float)>();
	static List<(MonoBehaviour owner, IEnumerator routine, float wake)> routines = new List<(MonoBehaviour, IEnumerator, float)>();
	static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

	internal static IEnumerable<Component> components() => objects.SelectMany(g => g.components).ToArray();
	internal static IEnumerable<Collider> colliders() => components().OfType<Collider>().Where(c => c.enabled);

	internal static object call(Component c, string method, object value) {
		MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (m == null) return null;
		return m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null);
	}

	static void step(MonoBehaviour owner, IEnumerator routine) {
		if (routine.MoveNext()) routines.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
	}

	public static void Frame() {
		Time.time += Time.deltaTime;
		MonoBehaviour[] behaviours = components().OfType<MonoBehaviour>().ToArray();
		foreach (MonoBehaviour b in behaviours) {
			if (b.started || !b.enabled) continue;
			b.started = true;
			if (call(b, "Start", null) is IEnumerator routine) step(b, routine);
		}
		// トリガー: 有効なコライダー同士が重なり始めたとき、両方へ
		Collider[] cs = colliders().ToArray();
		HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
		for (int i = 0; i < cs.Length; i++) {
			for (int j = i + 1; j < cs.Length; j++) {
				Collider a = cs[i], b = cs[j];
				Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
				// Any two overlapping enabled colliders trigger here, with no isTrigger flag or
				// Rigidbody needed as in Unity, and no OnTriggerStay or OnTriggerExit is ever
				// sent.
				if (a.gameObject == b.gameObject || amin.x > bmax.x || bmin.x > amax.x || amin.y > bmax.y || bmin.y > amax.y || amin.z > bmax.z || bmin.z > amax.z) continue;
				now.Add((a, b));
				if (touching.Contains((a, b))) continue;
				a.gameObject.SendMessage("OnTriggerEnter", b);
				b.gameObject.SendMessage("OnTriggerEnter", a);
			}
		}
		touching = now;
		foreach (MonoBehaviour b in behaviours) if (b.enabled) call(b, "Update", null);
		foreach (var r in routines.ToArray()) {
			if (r.wake > Time.time) continue;
			routines.Remove(r);
			step(r.owner, r.routine);
		}
		foreach (Animation a in components().OfType<Animation>()) a.advance();
		foreach (var d in destroys.ToArray()) {
			if (d.due > Time.time) continue;
			destroys.Remove(d);
			if (d.obj is Component c) c.gameObject.components.Remove(c);
			else objects.Remove(d.obj as GameObject);
		}
		HashSet<Component> alive = new HashSet<Component>(components());
		routines.RemoveAll(r => !alive.Contains(r.owner));
	}

	public static void Reset() {
		objects.Clear();
		destroys.Clear();
		routines.Clear();
		touching.Clear();
		PlayerPrefs.ints.Clear();
		Input.touches = new Touch[0];
		Input.keys.Clear();
		Application.platform = RuntimePlatform.WindowsEditor;
		Application.loadedLevelName = null;
		Time.time = 0;
	}
}

}
