/*
 * Builds scene objects in code and renders a scene's active hierarchy as indented text. Child
 * parents a new object and sets its active flag. Add and Widget build on Child to attach a
 * component and, for widgets, a size carried in localScale. Button combines them into a
 * ClickSender with a label and a 160x60 background. Tap reaches an object's OnClick handlers by
 * message, and Print walks the tree recursively, one line per active object.
 */
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// What the engine's editor does for a scene: makes objects and components and prints what the
/// scene shows.
/// </summary>
public static class Editor {
	public static GameObject Child(GameObject parent, string name, bool active = true) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.SetActive(active);
		return go;
	}

	public static T Add<T>(GameObject parent, string name, bool active = true) where T : Component, new() {
		return Child(parent, name, active).AddComponent<T>();
	}

	public static T Widget<T>(GameObject parent, string name, float width, float height, bool active = true) where T : UIWidget, new() {
		T w = Add<T>(parent, name, active);
		// The size lives in localScale rather than in a width field, so Print reports it as
		// scale=(width, height, 1).
		w.transform.localScale = new Vector3(width, height, 1);
		return w;
	}

	public static ClickSender Button(GameObject parent, string name) {
		ClickSender cs = Add<ClickSender>(parent, name);
		cs.label = Add<UILabel>(cs.gameObject, "Label");
		cs.colliding_sprite = Widget<UISprite>(cs.gameObject, "Background", 160, 60);
		return cs;
	}

	// A tap on an object, as the UI sends it.
	public static void Tap(Component c) {
		// SendMessage runs OnClick on every script of the component's object, so passing a
		// Transform works as well as the script itself; a locked ClickSender ignores the tap.
		c.gameObject.SendMessage("OnClick");
	}

	// Active objects with their position, label, sprite and alpha, one a line.
	public static string Print(GameObject go, int depth = 0) {
		StringBuilder sb = new StringBuilder();
		// An inactive object returns an empty string before its children are visited, so its whole
		// subtree drops out of the printout.
		if(!go.activeSelf) {
			return "";
		}
		sb.Append(new string(' ', depth * 2)).Append(go.name).Append(' ').Append(go.transform.localPosition);
		UILabel label = go.GetComponent<UILabel>();
		UISprite sprite = go.GetComponent<UISprite>();
		UIPanel panel = go.GetComponent<UIPanel>();
		UIWidget widget = go.GetComponent<UIWidget>();
		if(label != null) {
			sb.Append(" \"").Append(label.text).Append('"');
		}
		if(sprite != null && sprite.spriteName != null) {
			sb.Append(" sprite=").Append(sprite.spriteName);
		}
		if(widget != null) {
			sb.Append(" scale=").Append(go.transform.localScale);
			if(!widget.enabled) {
				sb.Append(" disabled");
			}
			// Only the red channel is checked, so any colour with red below 1 prints as grey.
			if(widget.color.r < 1) {
				sb.Append(" grey");
			}
		}
		UITexture texture = go.GetComponent<UITexture>();
		if(texture != null && texture.material != null && texture.material.mainTexture != null) {
			sb.Append(" texture=").Append(texture.material.mainTexture.width).Append('x').Append(texture.material.mainTexture.height);
		}
		// A panel's alpha wins over a widget's, and an object with neither counts as 1 and prints
		// no alpha; an alpha of 0.5 prints as alpha=0.50 in the invariant culture.
		float alpha = panel != null ? panel.alpha : (widget != null ? widget.alpha : 1);
		if(alpha < 1) {
			sb.Append(" alpha=").Append(alpha.ToString("F2", CultureInfo.InvariantCulture));
		}
		sb.AppendLine();
		for(int i = 0; i < go.transform.childCount; i++) {
			sb.Append(Print(go.transform.GetChild(i).gameObject, depth + 1));
		}
		return sb.ToString();
	}
}
