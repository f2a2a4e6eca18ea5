/*
 * Animates a fairy built from wing, hand and leg sprites. Start caches the resting pose. Body, leg
 * and wing moves target those cached values, while hand turns are relative and are undone by
 * ResetHands. OnEnable starts an endless wing flap and, unless noPopup is set, a scripted run of
 * hops that reveals levelComplete partway through and ends by calling gameOverManager.Finish and
 * enabling idle hops. Update then starts DoRandom now and then, and DoRandom reopens that chance
 * only when it ends, so idle hops never overlap.
 */
using UnityEngine;
using System.Collections;

public class FairyManager : MonoBehaviour {
	public GameOver gameOverManager;
	
	public UISprite wingsLeft;
	public UISprite wingsRight;
	
	public UISprite handLeft;
	public UISprite handRight;
	
	public UISprite legLeft;
	public UISprite legRight;
	
	public GameObject levelComplete;
	
	public bool noPopup;
	
	private Vector3 wingsBaseSize;
	private Quaternion wingsRotationBaseLeft;
	private Quaternion wingsRotationBaseRight;
	
	private Quaternion handBaseRotationLeft;
	private Quaternion handBaseRotationRight;
	
	private Vector3 legBaseScaleLeft;
	private Vector3 legBaseScaleRight;
	
	private Vector3 fairyBasePosition;
	
    /// <summary>
    /// This stays false until the pop-up sequence ends, and it is never set when noPopup skips that
    /// sequence. Update and DoRandom use it as a lock, so only one idle hop runs at a time.
    /// </summary>
    private bool randomAllowed;

	void Start() {
		fairyBasePosition = transform.localPosition;

		wingsBaseSize = wingsLeft.transform.localScale;
		wingsRotationBaseLeft = wingsLeft.transform.localRotation;
		wingsRotationBaseRight = wingsRight.transform.localRotation;
		
		handBaseRotationLeft = handLeft.transform.localRotation;
		handBaseRotationRight = handRight.transform.localRotation;
		
		legBaseScaleLeft = legLeft.transform.localScale;
		legBaseScaleRight = legRight.transform.localScale;
	}
	
	/// <summary>
	/// On the first enable Unity calls OnEnable before Start, so neither coroutine may read the
	/// cached pose at once. The wings wait 0.2 s first, and PopUpFairy reads no pose until MoveUp,
	/// 0.3 s in.
	/// </summary>
	void OnEnable() {
		StartCoroutine(AnimateWings());
		if(!noPopup) StartCoroutine(PopUpFairy());
	}
	
	IEnumerator PopUpFairy() {
		// Each hop is MoveUp then MoveDown, then ResetHands and a frame later ResetLegs. The reset
		// is needed because HandsOnUp and HandsOnDown turn by relative amounts that would
		// otherwise add up.
		ZoomIn();
		yield return new WaitForSeconds(0.3f);
		MoveUp();
		yield return new WaitForSeconds(0.1f + UnityEngine.Random.Range(0.01f, 0.1f));
		MoveDown();
		yield return new WaitForSeconds(0.4f);
		ResetHands();
		yield return new WaitForEndOfFrame();
        ResetLegs();
		yield return new WaitForSeconds(0.1f + UnityEngine.Random.Range(0.01f, 0.1f));
		MoveUpAndHands();
		
		yield return new WaitForSeconds(0.2f);
		
		// The completion panel pops in during the second hop, between the upswing and the fall.
		PopUpLevelComplete();
		
		yield return new WaitForSeconds(0.2f);
		MoveDown();
		yield return new WaitForSeconds(0.3f);
		ResetHands();
		yield return new WaitForEndOfFrame();
        ResetLegs();
		yield return new WaitForSeconds(0.1f + UnityEngine.Random.Range(0.01f, 0.1f));
		MoveUp();
		yield return new WaitForSeconds(0.1f + UnityEngine.Random.Range(0.01f, 0.1f));
		MoveDown();
		yield return new WaitForSeconds(0.3f);
		ResetHands();
		yield return new WaitForEndOfFrame();
        ResetLegs();
		yield return new WaitForSeconds(0.1f + UnityEngine.Random.Range(0.01f, 0.1f));
		randomAllowed = true;
		gameOverManager.Finish();
	}
	
	private void ZoomIn() {
		transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
		Hashtable info = new Hashtable();
		info.Add("scale", Vector3.one);
		info.Add("time", 0.5f);
		info.Add("easetype", iTween.EaseType.easeOutCirc);
		iTween.ScaleTo(gameObject, info);
	}
	
	private void MoveUpAndHands() {
		// This is the same rise as MoveUp with ml 1, 28 to 34 units above the base. The hands
		// swing the opposite way and twelve times wider.
		float distanceY = 30+UnityEngine.Random.Range(-2f, 4f);
		
        Hashtable info = new Hashtable();
		info.Add("position", fairyBasePosition + new Vector3(0, distanceY, 0));
		info.Add("time", 0.3f);
		info.Add("easetype", iTween.EaseType.easeInOutCirc);
		info.Add("islocal", true);
		iTween.MoveTo(gameObject, info);
		
		info = new Hashtable();
		// iTween RotateBy reads amount in full turns, so -0.12 is about 43 degrees about z.
		info.Add("amount", new Vector3(0, 0, -0.12f));
		info.Add("time", 0.2f);
		info.Add("easetype", iTween.EaseType.easeInOutCirc);
		info.Add("islocal", true);
		iTween.RotateBy(handLeft.gameObject, info);
		
		info = new Hashtable();
		info.Add("amount", new Vector3(0, 0, 0.12f));
		info.Add("time", 0.2f);
		info.Add("easetype", iTween.EaseType.easeInOutCirc);
		info.Add("islocal", true);
		iTween.RotateBy(handRight.gameObject, info);
		
		LegsOnUp();
	}
	
	private void MoveUp(float ml = 1) {
		// Height scales with ml: ml 1 gives 28 to 34 units, and DoRandom's ml of 0.5 gives 14 to
		// 17.
		float distanceY = ml * (30+UnityEngine.Random.Range(-2f, 4f));
		
        Hashtable info = new Hashtable();
		info.Add("position", fairyBasePosition + new Vector3(0, distanceY, 0));
		info.Add("time", 0.3f);
		info.Add("easetype", iTween.EaseType.easeInOutCirc);
		info.Add("islocal", true);
		iTween.MoveTo(gameObject, info);
		
		HandsOnUp(ml);
		
		LegsOnUp(ml);
	}
	
	private void MoveDown(float ml = 1) {
		// The fairy lands near the base, from 2 below to 4 above, whatever ml is; ml only scales
		// the hand turns.
		float distanceY = UnityEngine.Random.Range(-2f, 4f);
		
        Hashtable info = new Hashtable();
		info.Add("position", fairyBasePosition + new Vector3(0, distanceY, 0));
		info.Add("time", 0.4f);
		info.Add("easetype", iTween.EaseType.easeInOutCirc);
		info.Add("islocal", true);
		iTween.MoveTo(gameObject, info);
		
		HandsOnDown(ml);
		
		LegsOnDown(ml);
	}
	
	private void HandsOnUp(float ml = 1) {
		Hashtable info = new Hashtable();
		// This is a relative turn of 0.01 turn (3.6 degrees) times ml. HandsOnDown turns the other
		// way by twice as much, and ResetHands restores the cached rotation afterwards.
		info.Add("amount", new Vector3(0, 0, 0.01f)*ml);
		info.Add("time", 0.2f);
		info.Add("easetype", iTween.EaseType.easeInOutCirc);
		info.Add("islocal", true);
		iTween.RotateBy(handLeft.gameObject, info);
		
		info = new Hashtable();
		info.Add("amount", new Vector3(0, 0, -0.01f)*ml);
		info.Add("time", 0.2f);
		info.Add("easetype", iTween.EaseType.easeInOutCirc);
		info.Add("islocal", true);
		iTween.RotateBy(handRight.gameObject, info);
	}
	
	private void LegsOnUp(float ml = 1) {
		Hashtable info = new Hashtable();
		// The leg stretch is absolute, 1% taller than the cached scale, so repeated hops do not
		// accumulate.
		info.Add("scale", new Vector3(legBaseScaleLeft.x, legBaseScaleLeft.y * 1.01f, 1));
		info.Add("time", 0.2f);
		info.Add("easetype", iTween.EaseType.easeInOutCirc);
		info.Add("islocal", true);
		iTween.ScaleTo(legLeft.gameObject, info);
		
		info = new Hashtable();
		info.Add("scale", new Vector3(legBaseScaleRight.x, legBaseScaleRight.y * 1.01f, 1));
		info.Add("time", 0.2f);
		info.Add("easetype", iTween.EaseType.easeInOutCirc);
		info.Add("islocal", true);
		iTween.ScaleTo(legRight.gameObject, info);
	}
	
	private void HandsOnDown(float ml = 1) {
		Hashtable info = new Hashtable();
		info.Add("amount", new Vector3(0, 0, -0.02f)*ml);
		info.Add("time", 0.3f);
		info.Add("easetype", iTween.EaseType.easeInOutCirc);
		info.Add("islocal", true);
		iTween.RotateBy(handLeft.gameObject, info);
		
		info = new Hashtable();
		info.Add("amount", new Vector3(0, 0, 0.02f)*ml);
		info.Add("time", 0.3f);
		info.Add("easetype", iTween.EaseType.easeInOutCirc);
		info.Add("islocal", true);
		iTween.RotateBy(handRight.gameObject, info);
	}
	
	private void LegsOnDown(float ml = 1) {
		Hashtable info = new Hashtable();
		// On landing the legs squash to 98% of their cached height.
		info.Add("scale", new Vector3(legBaseScaleLeft.x, legBaseScaleLeft.y * 0.98f, 0));
		info.Add("time", 0.2f);
		info.Add("easetype", iTween.EaseType.easeInOutCirc);
		info.Add("islocal", true);
		iTween.ScaleTo(legLeft.gameObject, info);

		info = new Hashtable();
		info.Add("scale", new Vector3(legBaseScaleRight.x, legBaseScaleRight.y * 0.98f, 0));
		info.Add("time", 0.2f);
		info.Add("easetype", iTween.EaseType.easeInOutCirc);
		info.Add("islocal", true);
		iTween.ScaleTo(legRight.gameObject, info);
	}
	
	private void ResetHands() {
		Hashtable info = new Hashtable();
		// RotateTo takes Euler angles, so the cached quaternion is passed as eulerAngles. This
		// undoes all relative hand turns at once.
		info.Add("rotation", handBaseRotationLeft.eulerAngles);
		info.Add("time", 0.2f);
		info.Add("easetype", iTween.EaseType.easeOutCirc);
		info.Add("islocal", true);
		iTween.RotateTo(handLeft.gameObject, info);
		
		info = new Hashtable();
		info.Add("rotation", handBaseRotationRight.eulerAngles);
		info.Add("time", 0.2f);
		info.Add("easetype", iTween.EaseType.easeOutCirc);
		info.Add("islocal", true);
		iTween.RotateTo(handRight.gameObject, info);
	}
	
	private void ResetLegs() {
		Hashtable info = new Hashtable();
		info.Add("scale", legBaseScaleLeft);
		info.Add("time", 0.2f);
		info.Add("easetype", iTween.EaseType.easeInOutCirc);
		info.Add("islocal", true);
		iTween.ScaleTo(legLeft.gameObject, info);

		info = new Hashtable();
		info.Add("scale", legBaseScaleRight);
		info.Add("time", 0.2f);
		info.Add("easetype", iTween.EaseType.easeInOutCirc);
		info.Add("islocal", true);
		iTween.ScaleTo(legRight.gameObject, info);
	}
	
	private void PopUpLevelComplete() {
		// Поскольку все диалоги увеличены, комплит нужно увеличить тоже
		if (levelComplete.name == "LevelComplete")
		{
			levelComplete.transform.localScale *= AppConfig.Instance.dialogsMulty;
			levelComplete.transform.localPosition *= AppConfig.Instance.dialogsMulty;
		}
		// The scale is captured after any dialogsMulty scaling, so the pop-in grows from 40% up to
		// the enlarged size.
		Vector3 baseScale = levelComplete.transform.localScale;
		levelComplete.transform.localScale = baseScale * 0.4f;
		NGUITools.SetActive(levelComplete, true);
		
		Hashtable info = new Hashtable();
		info.Add("scale", baseScale);
		info.Add("time", 0.3f);
		info.Add("easetype", iTween.EaseType.easeInOutCirc);
		info.Add("islocal", true);
		iTween.ScaleTo(levelComplete.gameObject, info);
	}
	
	private IEnumerator AnimateWings() {
		yield return new WaitForSeconds(0.2f);
		// The do-while runs at least one flap, and the loop test ends flapping once the object
		// leaves the hierarchy.
		do {
			yield return StartCoroutine(WingsUp());
			yield return new WaitForEndOfFrame();
			yield return StartCoroutine(WingsReset());
			yield return new WaitForEndOfFrame();
		} while (gameObject.activeInHierarchy);
	}
	
	private IEnumerator WingsUp() {
		Vector3 startScaleLeft = wingsLeft.transform.localScale;
		Vector3 startScaleRight = wingsRight.transform.localScale;
		
		Quaternion startRotationLeft = wingsLeft.transform.localRotation;
		Quaternion startRotationRight = wingsRight.transform.localRotation;
		
		// The target is 5% smaller than rest with ±2% jitter, and 20 degrees (±1) below the cached
		// rotation. The start is wherever the wing is now.
		Vector3 targetScale = wingsBaseSize * 0.95f * UnityEngine.Random.Range(0.98f, 1.02f);
		Quaternion targetRotateLeft = wingsRotationBaseLeft * Quaternion.Euler(0, 0, -20 + UnityEngine.Random.Range(-1f, 1f));
		Quaternion targetRotateRight = wingsRotationBaseRight * Quaternion.Euler(0, 0, -20 + UnityEngine.Random.Range(-1f, 1f));
		
		
		float timeDelta = 0.1f;
		float currentTime = 0;
		
		// Lerp clamps t at 1, and the loop runs until 0.1 s have passed, so the last frame lands
		// exactly on the target even if a frame overshoots.
		do {
			currentTime += Time.deltaTime;
			wingsLeft.transform.localRotation = Quaternion.Lerp (startRotationLeft, targetRotateLeft, currentTime / timeDelta);
			wingsLeft.transform.localScale = Vector3.Lerp (startScaleLeft, targetScale, currentTime / timeDelta);
			
			wingsRight.transform.localRotation = Quaternion.Lerp (startRotationRight, targetRotateRight, currentTime / timeDelta);
			wingsRight.transform.localScale = Vector3.Lerp (startScaleRight, targetScale, currentTime / timeDelta);
			
			yield return new WaitForEndOfFrame();
		}
		while (currentTime < timeDelta);
	}
	
	private IEnumerator WingsReset() {
		Vector3 startScaleLeft = wingsLeft.transform.localScale;
		Vector3 startScaleRight = wingsRight.transform.localScale;
		
		Quaternion startRotationLeft = wingsLeft.transform.localRotation;
		Quaternion startRotationRight = wingsRight.transform.localRotation;
		
		// The wings return to the cached rest pose over 0.07 s, quicker than the 0.1 s upstroke.
		float timeDelta = 0.07f;
		float currentTime = 0;
		
		do {
			currentTime += Time.deltaTime;
			wingsLeft.transform.localRotation = Quaternion.Lerp (startRotationLeft, wingsRotationBaseLeft, currentTime / timeDelta);
			wingsLeft.transform.localScale = Vector3.Lerp (startScaleLeft, wingsBaseSize, currentTime / timeDelta);
			
			wingsRight.transform.localRotation = Quaternion.Lerp (startRotationRight, wingsRotationBaseRight, currentTime / timeDelta);
			wingsRight.transform.localScale = Vector3.Lerp (startScaleRight, wingsBaseSize, currentTime / timeDelta);
			
			yield return new WaitForEndOfFrame();
		}
		while (currentTime < timeDelta);
	}
	
	private IEnumerator DoRandom() {
		// Idle hops use 50% to 80% of the full hop height and hand swing.
		float ml = UnityEngine.Random.Range(0.5f, 0.8f);
		
        MoveUp(ml);
		
        yield return new WaitForSeconds(0.1f + UnityEngine.Random.Range(0.2f, 0.3f));
		
        MoveDown(ml);
		
        yield return new WaitForSeconds(0.6f);
			
        ResetHands();
		
        yield return new WaitForEndOfFrame();
		
        ResetLegs();
			
        yield return new WaitForSeconds(0.2f + UnityEngine.Random.Range(0.2f, 0.4f));
		
        // Update gets its chance back only after the whole hop and a further pause of 0.4 to 0.6
        // s.
        randomAllowed = true;
	}
	
	void Update() {
		// The int overload excludes 150, so one of 149 values matches and a hop starts on about 1
		// frame in 149.
		if(randomAllowed && UnityEngine.Random.Range(1, 150) == 100) {
			randomAllowed = false;
			StartCoroutine(DoRandom());
		}
	}
}
