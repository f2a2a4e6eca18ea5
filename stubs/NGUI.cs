// Stand-in for the UI plug-in (NGUI): widgets, panels, NGUITools and the tweeners, with only the
// members the game's scripts call. Tweeners really interpolate over frames of simulated time.
using UnityEngine;

/// <summary>
/// MakePixelPerfect below only rounds position and scale, while NGUI's sprites and textures also
/// resize themselves to the pixel size of their image.
/// </summary>
public class UIWidget : MonoBehaviour {
	public Color color = Color.white;

	public float alpha { get { return color.a; } set { color.a = value; } }

	// Whole-pixel position and scale.
	public void MakePixelPerfect() {
		Vector3 p = transform.localPosition;
		Vector3 s = transform.localScale;
		transform.localPosition = new Vector3(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y), p.z);
		transform.localScale = new Vector3(Mathf.RoundToInt(s.x), Mathf.RoundToInt(s.y), Mathf.RoundToInt(s.z));
	}
}

public class UISprite : UIWidget {
	public string spriteName;
	public float fillAmount = 1;
}

public class UILabel : UIWidget {
	public string text = "";
	public int lineWidth;
}

public class UITexture : UIWidget {
	public Material material;
}

/// <summary>
/// Alpha here is only a field that no widget reads, while NGUI's panel alpha fades every widget the
/// panel draws.
/// </summary>
public class UIPanel : MonoBehaviour {
	public float alpha = 1;
}

public static class NGUITools {
	// Deactivates the object, or activates it and, when none of its children is active, its
	// children by the same rule.
	public static void SetActive(GameObject go, bool state) {
		if(go == null) {
			return;
		}
		go.SetActive(state);
		for(int i = 0; state && i < go.transform.childCount; i++) {
			if(go.transform.GetChild(i).gameObject.activeSelf) {
				return;
			}
		}
		for(int i = 0; state && i < go.transform.childCount; i++) {
			SetActive(go.transform.GetChild(i).gameObject, true);
		}
	}

	public static bool GetActive(GameObject go) {
		return go != null && go.activeInHierarchy;
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab) {
		GameObject go = Object.Instantiate(prefab);
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = new Quaternion(0, 0, 0, 1);
		t.localScale = Vector3.one;
		return go;
	}

	public static T AddWidget<T>(GameObject parent) where T : UIWidget, new() {
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}
}

public abstract class UITweener : MonoBehaviour {
	public enum Method {
		Linear,
		EaseIn
	}

	public delegate void OnFinished(UITweener tween);

	public OnFinished onFinished;
	public Method method;
	public float duration = 1;
	public float delay;

	[System.NonSerialized] bool started;
	[System.NonSerialized] float startTime;
	[System.NonSerialized] float factor;

	/// <summary>
	/// Runs on Time.time and plays once only, while NGUI's tweeners by default ignore the time
	/// scale and can also loop or ping-pong.
	/// </summary>
	void Update() {
		if(!started) {
			started = true;
			startTime = Time.time + delay;
		}
		if(Time.time < startTime - 0.0001f) {
			return;
		}
		factor += duration > 0 ? Time.deltaTime / duration : 1;
		if(factor >= 1) {
			factor = 1;
			Sample(1);
			// Disabled before the callback, so a callback may start the tweener again.
			enabled = false;
			if(onFinished != null) {
				onFinished(this);
			}
		} else {
			Sample(factor);
		}
	}

	public void Reset() {
		started = false;
		factor = 0;
		Sample(0);
	}

	void Sample(float f) {
		if(method == Method.EaseIn) {
			f = 1 - Mathf.Clamp01((float)System.Math.Sin(0.5 * System.Math.PI * (1 - f)));
		}
		OnUpdate(f);
	}

	protected abstract void OnUpdate(float f);

	// Reuses the tweener on the object or adds one, restarted from the current value.
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener, new() {
		T comp = go.GetComponent<T>();
		if(comp == null) {
			comp = go.AddComponent<T>();
		}
		comp.started = false;
		comp.factor = 0;
		comp.duration = duration;
		comp.enabled = true;
		return comp;
	}
}

public class TweenPosition : UITweener {
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float f) {
		transform.localPosition = from + (to - from) * f;
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos) {
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = go.transform.localPosition;
		comp.to = pos;
		return comp;
	}
}

public class TweenScale : UITweener {
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float f) {
		transform.localScale = from + (to - from) * f;
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale) {
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = go.transform.localScale;
		comp.to = scale;
		return comp;
	}
}

public class TweenAlpha : UITweener {
	public float from = 1;
	public float to = 1;

	protected override void OnUpdate(float f) {
		Alpha = from + (to - from) * f;
	}

	float Alpha {
		get {
			UIWidget w = GetComponent<UIWidget>();
			UIPanel p = GetComponent<UIPanel>();
			return w != null ? w.alpha : (p != null ? p.alpha : 1);
		}
		set {
			UIWidget w = GetComponent<UIWidget>();
			UIPanel p = GetComponent<UIPanel>();
			if(w != null) {
				w.alpha = value;
			} else if(p != null) {
				p.alpha = value;
			}
		}
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha) {
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.Alpha;
		comp.to = alpha;
		return comp;
	}
}

public class TweenColor : UITweener {
	public Color from = Color.white;
	public Color to = Color.white;

	/// <summary>
	/// Only a widget takes the colour here, while NGUI's TweenColor also colours a renderer's
	/// material or a light.
	/// </summary>
	protected override void OnUpdate(float f) {
		UIWidget w = GetComponent<UIWidget>();
		if(w != null) {
			w.color = Color.Lerp(from, to, f);
		}
	}

	public static TweenColor Begin(GameObject go, float duration, Color color) {
		TweenColor comp = Begin<TweenColor>(go, duration);
		UIWidget w = go.GetComponent<UIWidget>();
		comp.from = w != null ? w.color : Color.white;
		comp.to = color;
		return comp;
	}
}
