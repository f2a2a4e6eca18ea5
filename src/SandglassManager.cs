/*
 * Animates an hourglass. Every 0.1 s Update advances the sand sprite through frames named with
 * sand_prefix. After the last frame it shows frame 1 turned 180 degrees and hands off to
 * RotateClock. RotateClock pauses the frame changes, turns the glass for 0.5 s, snaps it back and
 * sets the sand upright again.
 */
using UnityEngine;
using System.Collections;

public class SandglassManager : MonoBehaviour {
	
	public UISprite front;
	public UISprite back;
	public UISprite sand;
	
	private bool animationAllowed;
	private float framesLastChange;
	private string sand_prefix = "sandglass_s";
	private int sand_frames = 4;
	private int currentFrame = 1;
	
	private float framesDelta = 0.1f;
	
	void Start() {
		front.MakePixelPerfect();
		back.MakePixelPerfect();
		sand.MakePixelPerfect();
	}
	
	// A disable stops the coroutines, so each enable sets the sand upright and starts the frames
	// again, also after a flip that was cut short.
	void OnEnable() {
        transform.rotation = Quaternion.Euler(0, 0, 0);
		sand.transform.rotation = Quaternion.Euler(0, 0, 0);
		currentFrame = 1;
		StartCoroutine(Init());
	}
	
	IEnumerator Init() {
		// Pixel-perfect sizing is redone one frame after enable, before the frames start.
		yield return new WaitForEndOfFrame();
		front.MakePixelPerfect();
		back.MakePixelPerfect();
		sand.MakePixelPerfect();
		
		animationAllowed = true;
	}
	
	void Update() {
		if(animationAllowed && Time.time - framesLastChange >= framesDelta) {
			framesLastChange = Time.time;
			
			// The frame is incremented before it is shown, so starting from frame 1 the ticks show
			// frames 2, 3 and 4, and the fourth tick restarts and flips.
			currentFrame++;
			
			if(currentFrame <= sand_frames) {
				sand.spriteName = sand_prefix + currentFrame.ToString();
				sand.MakePixelPerfect();
			}
			else {
				currentFrame = 1;
				sand.spriteName = sand_prefix + currentFrame.ToString();
				sand.MakePixelPerfect();
				
				sand.transform.rotation = Quaternion.Euler(0, 0, 180);
				
				animationAllowed = false;
				StartCoroutine(RotateClock());
			}
		}
	}
	
	IEnumerator RotateClock() {
		yield return new WaitForSeconds(0.3f);
		var from = transform.rotation;
		var to = Quaternion.Euler(from.x, from.y, from.z + 180f);
		var speed = 2f;
		var current = 0f;
		do {
			// A speed of 2 makes t reach 1 after 0.5 s.
			current += Time.deltaTime * speed;
			transform.rotation = Quaternion.Lerp(from, to, current);
			yield return new WaitForEndOfFrame();
		} while (current < 1);
		transform.rotation = from;
		sand.transform.rotation = Quaternion.Euler(0, 0, 0);
		animationAllowed = true;
	}
}
