// Stand-in for the iTween tween library: MoveTo, ScaleTo, RotateTo and RotateBy driven by a
// Hashtable, run over frames by a component on the moved object; oncomplete is sent by name.
// A new tween of the same kind on an object replaces the one running there.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	public enum EaseType {
		linear,
		easeInOutCirc,
		easeOutCirc
	}

	string kind;
	Hashtable args = new Hashtable();
	bool running;
	bool stopped;
	float startAt;
	float time = 1;
	float elapsed;
	Vector3 from;
	Vector3 to;
	Quaternion fromRotation;

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "scale", args); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, "rotate", args); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, "rotateby", args); }

	static void Launch(GameObject target, string kind, Hashtable args) {
		foreach(iTween old in target.GetComponents<iTween>()) {
			if(old.kind == kind) {
				old.stopped = true;
				Destroy(old);
			}
		}
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		foreach(DictionaryEntry e in args) {
			t.args[((string)e.Key).ToLowerInvariant()] = e.Value;
		}
		t.startAt = Time.time + t.Number("delay", 0);
	}

	float Number(string key, float fallback) {
		return args.ContainsKey(key) ? System.Convert.ToSingle(args[key]) : fallback;
	}

	void Begin() {
		running = true;
		time = Number("time", 1);
		fromRotation = transform.localRotation;
		if(kind == "move") {
			from = transform.localPosition;
			// iTween's MoveTo moves the world position unless islocal is set; this stub moves
			// localPosition.
			to = (Vector3)args["position"];
		} else if(kind == "scale") {
			from = transform.localScale;
			to = (Vector3)args["scale"];
		} else if(kind == "rotate") {
			to = (Vector3)args["rotation"];
		} else {
			from = fromRotation.eulerAngles;
			to = from + (Vector3)args["amount"] * 360;
		}
		if(args.ContainsKey("speed")) {
			time = Vector3.Distance(from, to) / Number("speed", 1);
		}
	}

	void Update() {
		if(stopped || Time.time < startAt - 0.0001f) {
			return;
		}
		if(!running) {
			Begin();
		}
		elapsed += Time.deltaTime;
		float f = time > 0 ? Mathf.Clamp01(elapsed / time) : 1;
		Apply(Ease(f));
		if(f >= 1) {
			stopped = true;
			Destroy(this);
			if(args.ContainsKey("oncomplete")) {
				GameObject target = args.ContainsKey("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
				target.SendMessage((string)args["oncomplete"]);
			}
		}
	}

	void Apply(float f) {
		if(kind == "move") {
			transform.localPosition = from + (to - from) * f;
		} else if(kind == "scale") {
			transform.localScale = from + (to - from) * f;
		} else if(kind == "rotate") {
			transform.localRotation = Quaternion.Lerp(fromRotation, Quaternion.Euler(to), f);
		} else {
			transform.localRotation = Quaternion.Euler(from + (to - from) * f);
		}
	}

	float Ease(float f) {
		// Without an easetype this stub eases linearly, while iTween's default is easeOutExpo.
		EaseType ease = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.linear;
		if(ease == EaseType.easeOutCirc) {
			return (float)System.Math.Sqrt(1 - (f - 1) * (f - 1));
		}
		if(ease == EaseType.easeInOutCirc) {
			return f < 0.5f ? (1 - (float)System.Math.Sqrt(1 - 4 * f * f)) / 2 : ((float)System.Math.Sqrt(1 - (2 - 2 * f) * (2 - 2 * f)) + 1) / 2;
		}
		return f;
	}
}
