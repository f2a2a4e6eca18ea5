/*
 * Places a tutorial bubble, a text plus one or two arrows, next to game objects for a given
 * tutorial id, but only when the current level fits that id's rule; otherwise the whole object is
 * deactivated. DressMe may be called before Start: it then only stores its arguments, and Start
 * replays them. Each case sets the arrow's rotation and offset and moves the bubble relative to
 * the main or secondary target. After placement the arrow bobs without end: DressMe starts the
 * first tween and MoveArrow chains each next one from the tweener's onFinished, flipping
 * _direction each time.
 */
using UnityEngine;

public class TutorialView : MonoBehaviour {
	
	public GameObject bg_go;
	public GameObject arrow_go;
	public GameObject arrow_2_go;
	public GameObject label_go;
	
	private string _info;
	private int _tut_id;
	private GameObject _main_target_go;
	private GameObject _target_go;
	
	/// <summary>
	/// False until Start; while false, DressMe only stores its arguments. _dressed records that a
	/// call has already run the layout.
	/// </summary>
	private bool _available = false;
	private bool _dressed = false;
	/// <summary>
	/// Sign and size of the arrow bob; the step is 10 units.
	/// </summary>
	private int _direction;
	private int _step;
	
	private void Awake()
	{
		_available = false;
		_dressed = false;
	}
	
	// Use this for initialization
	private void Start () {
		_available = true;
		// If DressMe was never called first, this replays a null text and id 0; no case matches 0,
		// so the object deactivates itself.
		if (_dressed == false){
			DressMe(_info, _tut_id, _main_target_go, _target_go);	
		}	
	}
	
	public void DressMe(string info, int tut_id, GameObject main_target_go, GameObject target_go = null)
	{
		
		bool need_move_arrow_from_screen_border = true;
		
		// Border offset is 20 for screen heights below 800 except exactly 768, and 0 otherwise:
		// 720 gives 20, while 768 and 900 give 0. It moves arrows and bubbles further from their
		// targets in most cases; cases 18 and 19 leave it out.
		if (AppConfig.Instance.screenHeight>=800 || AppConfig.Instance.screenHeight == 768)
		{
			need_move_arrow_from_screen_border = false;
		}
		
		float arrow_move_from_border = 0;
		if (need_move_arrow_from_screen_border == true)
		{
			arrow_move_from_border = 20;
		}
	
		// Stored so that Start can replay a call made before the object became available.
		_info = info;
		_tut_id = tut_id;
		_main_target_go = main_target_go;
		_target_go = target_go;
		
		// Reset on every call, so each DressMe restarts the bob with a +10 move.
		_direction = 1;_step = 10;
		
		bool need_show_me = false;
		
		// Optional at this point; only case 3 turns it back on.
		if (arrow_2_go != null)
		{
			NGUITools.SetActive(arrow_2_go, false);
		}
		
		// The label goes back to the bubble's centre, in front at z -5, before any case runs.
		label_go.transform.localPosition = new Vector3(0,0,-5);
		
		// Before Start the call stops here, with no layout, no visibility change and no bob.
		if (_available)
		{
			_dressed = true;
		
			// Cases 18 and 19 hide these; the other cases show them.
			NGUITools.SetActive(bg_go, true);
			NGUITools.SetActive(label_go, true);
		
			UILabel label = label_go.GetComponent<UILabel>();
			label.text = _info;
			label.MakePixelPerfect();

			
			switch(_tut_id){
			// first task tutorial
			case -1:
				// Case -1 has no level check. It moves the bubble from where it already is, 40 up
				// scaled and to z -10, and scales the arrow's current position instead of setting
				// a new one.
				need_show_me = true;
				
				Vector3 tt1 = transform.localPosition;
				tt1.z = -10;
				tt1.y += 40 * AppConfig.Instance.dialogsMulty;
				transform.localPosition = tt1;
				
				arrow_go.transform.localPosition *= AppConfig.Instance.dialogsMulty;
				
			break;
			// basic task - 1st element
			case 1:
				// Shown only while current_level is below 3; the arrow sits above the bubble,
				// pointing up.
				if (LevelModel.Instance.current_level < 3)
				{
					need_show_me = true;
					
					arrow_go.transform.localRotation = Quaternion.Euler(0, 0, 0);
					arrow_go.transform.localPosition = new Vector3(0,90 + arrow_move_from_border, 0) * AppConfig.Instance.dialogsMulty;
					
					// The bubble goes under _target_go, which must be set, by 170 plus border,
					// scaled. For example, a target at (100,-200) with multiplier 1 and border 20
					// gives (100,-390).
					Vector3 new_pos = _target_go.transform.localPosition;
					new_pos.x = _target_go.transform.localPosition.x;
					new_pos.y -=170 * AppConfig.Instance.dialogsMulty + arrow_move_from_border * AppConfig.Instance.dialogsMulty;
					new_pos.z = -5;
					
					//trick for pope
					if (new_pos.y < -Screen.height*0.3f ){
						// When the bubble would fall below -0.3 screen heights, the arrow moves
						// beside it and the bubble shifts 120 plus border toward the centre and 90
						// up. Continuing the example on a 1000-pixel-high screen: -390 < -300 and
						// x > 0, so the arrow goes to (140,0) and the bubble to (-40,-300).
						if (new_pos.x>0){
							arrow_go.transform.localPosition = new Vector3(120 + arrow_move_from_border, 0, 0) * AppConfig.Instance.dialogsMulty;
							new_pos.x -= 120 * AppConfig.Instance.dialogsMulty + arrow_move_from_border * AppConfig.Instance.dialogsMulty;
							new_pos.y +=90 * AppConfig.Instance.dialogsMulty;
						}else{
							arrow_go.transform.localPosition = new Vector3(-120 - arrow_move_from_border, 0, 0) * AppConfig.Instance.dialogsMulty;
							new_pos.x += 120 * AppConfig.Instance.dialogsMulty + arrow_move_from_border * AppConfig.Instance.dialogsMulty;
							new_pos.y +=90 * AppConfig.Instance.dialogsMulty;
						}
					}
					
					// text
					gameObject.transform.localPosition = new_pos;
					
				}
			break;
			// basic task - 2st element
			case 2:
				// Below level 4 the arrow points down from under the bubble, which sits 195 plus
				// border above _main_target_go at its x.
				if (LevelModel.Instance.current_level < 4)
				{
					need_show_me = true;
					
					arrow_go.transform.localRotation = Quaternion.Euler(0, 0, 180);
					arrow_go.transform.localPosition = new Vector3(0,-90 - arrow_move_from_border, 0) * AppConfig.Instance.dialogsMulty;
					
					Vector3 new_pos = _main_target_go.transform.localPosition;
					new_pos.y = _main_target_go.transform.localPosition.y + 195 * AppConfig.Instance.dialogsMulty + arrow_move_from_border * AppConfig.Instance.dialogsMulty;
					new_pos.z = -5;
					
					// text
					gameObject.transform.localPosition = new_pos;
				}
			break;
			// deck task - 1st element
			case 3:	
				// Level 3 only.
				if (LevelModel.Instance.current_level == 3)
				{
					need_show_me = true;
					
					// The only case that turns on the second arrow, so arrow_2_go must be assigned
					// for it; both arrows point down, 110 units apart.
					NGUITools.SetActive(arrow_2_go, true);
					
					arrow_go.transform.localRotation = Quaternion.Euler(0, 0, 180);
					arrow_go.transform.localPosition = new Vector3(145 + arrow_move_from_border, 30, 0)*AppConfig.Instance.dialogsMulty;
					
					arrow_2_go.transform.localRotation = Quaternion.Euler(0, 0, 180);
					arrow_2_go.transform.localPosition = new Vector3(255 + arrow_move_from_border, 30, 0)*AppConfig.Instance.dialogsMulty;
					
					
					Vector3 new_pos = new Vector3(0,0,0);
					// y comes from the screen: 0.69 of its height in pixelSize units, plus half
					// the background's y scale, less the border. x is fixed left of centre at
					// -(185 + border), scaled.
					new_pos.y = Screen.height*0.69f*AppConfig.Instance.pixelSize + bg_go.transform.localScale.y * 0.5f * AppConfig.Instance.pixelSize - arrow_move_from_border*AppConfig.Instance.dialogsMulty;
					new_pos.x = -185*AppConfig.Instance.dialogsMulty-arrow_move_from_border*AppConfig.Instance.dialogsMulty;
					new_pos.z = -5;
					
					// text
					gameObject.transform.localPosition = new_pos;
				}
			break;
			// deck task - 2st element
			case 4:	
				// Level 3 only; the arrow points sideways at 90°.
				if (LevelModel.Instance.current_level == 3)
				{
					need_show_me = true;
					
					arrow_go.transform.localRotation = Quaternion.Euler(0, 0, 90);
					arrow_go.transform.localPosition = new Vector3(-130 - arrow_move_from_border, 0, 0)*AppConfig.Instance.dialogsMulty;
					
					// x, y and z are all overwritten afterwards, so the main target only has to
					// exist. x is measured in from the left screen edge by 240 plus border.
					Vector3 new_pos = _main_target_go.transform.localPosition;
					new_pos.x = -Screen.width*0.5f*AppConfig.Instance.pixelSize + 240*AppConfig.Instance.dialogsMulty + arrow_move_from_border*AppConfig.Instance.dialogsMulty;
					new_pos.y = Screen.height*0.7f*AppConfig.Instance.pixelSize;
					new_pos.z = -5;
					
					// text
					gameObject.transform.localPosition = new_pos;
				}
			break;
			// deck task - 3st element
			case 5:	
				// Level 4 only.
				if (LevelModel.Instance.current_level == 4)
				{
					need_show_me = true;
					
					arrow_go.transform.localRotation = Quaternion.Euler(0, 0, 180);
					arrow_go.transform.localPosition = new Vector3(0,-90 - arrow_move_from_border, 0) * AppConfig.Instance.dialogsMulty;
					
					Vector3 new_pos = new Vector3(0,0,0);
					new_pos.y = _main_target_go.transform.localPosition.y + 190 * AppConfig.Instance.dialogsMulty + arrow_move_from_border * AppConfig.Instance.dialogsMulty;
					// x adds the secondary target's local x to the main target's x, so _target_go
					// is read as an offset inside it; both must be set.
					new_pos.x = _main_target_go.transform.localPosition.x + _target_go.transform.localPosition.x;
					new_pos.z = -5;
					
					// text
					gameObject.transform.localPosition = new_pos;
				}
			break;
			// deck task - 3st element
			case 6:	
				// Level 5 only; laid out like case 5 but 130 above the main target instead of 190.
				if (LevelModel.Instance.current_level == 5)
				{
					need_show_me = true;
					
					arrow_go.transform.localRotation = Quaternion.Euler(0, 0, 180);
					arrow_go.transform.localPosition = new Vector3(0,-90 - arrow_move_from_border, 0) * AppConfig.Instance.dialogsMulty;
					
					Vector3 new_pos = _main_target_go.transform.localPosition;
					new_pos.y = _main_target_go.transform.localPosition.y + 130 * AppConfig.Instance.dialogsMulty + arrow_move_from_border * AppConfig.Instance.dialogsMulty;
					new_pos.x = _main_target_go.transform.localPosition.x + _target_go.transform.localPosition.x;
					new_pos.z = -5;
					
					// text
					gameObject.transform.localPosition = new_pos;
				}
			break;
			// mystery card 1st element
			case 12:	
				// Level 11 only; the bubble sits 160 plus border above and 270 right of the main
				// target.
				if (LevelModel.Instance.current_level == 11)
				{
					need_show_me = true;
					
					arrow_go.transform.localRotation = Quaternion.Euler(0, 0, 180);
					arrow_go.transform.localPosition = new Vector3(0,-90 - arrow_move_from_border, 0) * AppConfig.Instance.dialogsMulty;
					
					Vector3 new_pos = _main_target_go.transform.localPosition;
					new_pos.y = _main_target_go.transform.localPosition.y + 160 * AppConfig.Instance.dialogsMulty + arrow_move_from_border * AppConfig.Instance.dialogsMulty;
					new_pos.x = _main_target_go.transform.localPosition.x + 270 * AppConfig.Instance.dialogsMulty;
					new_pos.z = -5;
					
					// text
					gameObject.transform.localPosition = new_pos;
				}
			break;
			// mystery card 2st element
			case 13:	
				// Same placement and side-arrow rule as case 1, shown only on level 23.
				if (LevelModel.Instance.current_level == 23)
				{
					need_show_me = true;
					
					arrow_go.transform.localRotation = Quaternion.Euler(0, 0, 0);
					arrow_go.transform.localPosition = new Vector3(0,90 + arrow_move_from_border, 0) * AppConfig.Instance.dialogsMulty;
					
					Vector3 new_pos = _target_go.transform.localPosition;
					new_pos.x = _target_go.transform.localPosition.x;
					new_pos.y -=170 * AppConfig.Instance.dialogsMulty + arrow_move_from_border * AppConfig.Instance.dialogsMulty;
					new_pos.z = -5;
					
					//trick for pope
					if (new_pos.y < -Screen.height*0.3f ){
						if (new_pos.x>0){
							arrow_go.transform.localPosition = new Vector3(120 + arrow_move_from_border, 0, 0) * AppConfig.Instance.dialogsMulty;
							new_pos.x -= 120 * AppConfig.Instance.dialogsMulty + arrow_move_from_border * AppConfig.Instance.dialogsMulty;
							new_pos.y +=90 * AppConfig.Instance.dialogsMulty;
						}else{
							arrow_go.transform.localPosition = new Vector3(-120 - arrow_move_from_border, 0, 0) * AppConfig.Instance.dialogsMulty;
							new_pos.x += 120 * AppConfig.Instance.dialogsMulty + arrow_move_from_border * AppConfig.Instance.dialogsMulty;
							new_pos.y +=90 * AppConfig.Instance.dialogsMulty;
						}
					}
					
					// text
					gameObject.transform.localPosition = new_pos;
					
				}
			break;
			// mist card 1st element
			case 14:	
				// Same as case 1 again, level 34 only.
				if (LevelModel.Instance.current_level == 34)
				{
					need_show_me = true;
					
					arrow_go.transform.localRotation = Quaternion.Euler(0, 0, 0);
					arrow_go.transform.localPosition = new Vector3(0,90 + arrow_move_from_border, 0) * AppConfig.Instance.dialogsMulty;
					
					Vector3 new_pos = _target_go.transform.localPosition;
					new_pos.x = _target_go.transform.localPosition.x;
					new_pos.y -=170 * AppConfig.Instance.dialogsMulty + arrow_move_from_border * AppConfig.Instance.dialogsMulty;
					new_pos.z = -5;
					
					//trick for pope
					if (new_pos.y < -Screen.height*0.3f ){
						if (new_pos.x>0){
							arrow_go.transform.localPosition = new Vector3(120 + arrow_move_from_border, 0, 0) * AppConfig.Instance.dialogsMulty;
							new_pos.x -= 120 * AppConfig.Instance.dialogsMulty + arrow_move_from_border * AppConfig.Instance.dialogsMulty;
							new_pos.y +=90 * AppConfig.Instance.dialogsMulty;
						}else{
							arrow_go.transform.localPosition = new Vector3(-120 - arrow_move_from_border, 0, 0) * AppConfig.Instance.dialogsMulty;
							new_pos.x += 120 * AppConfig.Instance.dialogsMulty + arrow_move_from_border * AppConfig.Instance.dialogsMulty;
							new_pos.y +=90 * AppConfig.Instance.dialogsMulty;
						}
					}
					
					// text
					gameObject.transform.localPosition = new_pos;
					
				}
			break;
			// crazy punnies 1st element
			case 18:
				// Arrow-only hint on levels 2 and 3: the bubble is hidden, and neither the arrow
				// nor the 170 drop uses the border offset.
				if (LevelModel.Instance.current_level == 2 || LevelModel.Instance.current_level == 3)
				{
					need_show_me = true;
					
					NGUITools.SetActive(bg_go, false);
					NGUITools.SetActive(label_go, false);
					
					arrow_go.transform.localRotation = Quaternion.Euler(0, 0, 0);
					arrow_go.transform.localPosition = new Vector3(0,90, 0) * AppConfig.Instance.dialogsMulty;
					
					Vector3 new_pos = _target_go.transform.localPosition;
					new_pos.x = _target_go.transform.localPosition.x;
					new_pos.y -=170 * AppConfig.Instance.dialogsMulty;
					new_pos.z = -5;
					
					// text
					gameObject.transform.localPosition = new_pos;
					
				}
			break;	
			// crazy punnies 2nd element
			case 19:
				// Arrow-only hint up to level 4, placed 195 above the main target without the
				// border offset.
				if (LevelModel.Instance.current_level <= 4)
				{
					need_show_me = true;
					
					NGUITools.SetActive(bg_go, false);
					NGUITools.SetActive(label_go, false);
					
					arrow_go.transform.localRotation = Quaternion.Euler(0, 0, 180);
					arrow_go.transform.localPosition = new Vector3(0,-90, 0) * AppConfig.Instance.dialogsMulty;
					
					Vector3 new_pos = _main_target_go.transform.localPosition;
					new_pos.y = _main_target_go.transform.localPosition.y + 195 * AppConfig.Instance.dialogsMulty;
					new_pos.z = -5;
					
					// text
					gameObject.transform.localPosition = new_pos;
				}
			break;
			// mist card 1st element
			case 20:	
				// Cases 20 to 24 all show only on level 13.
				if (LevelModel.Instance.current_level == 13)
				{
					need_show_me = true;
					
					arrow_go.transform.localRotation = Quaternion.Euler(0, 0, 0);
					arrow_go.transform.localPosition = new Vector3(0,90 + arrow_move_from_border, 0) * AppConfig.Instance.dialogsMulty;
					
					Vector3 new_pos = _target_go.transform.localPosition;
					// x follows the main target shifted 60 left, while y hangs 140 plus border
					// below the secondary target, so both targets must be set.
					new_pos.x = _main_target_go.transform.localPosition.x -60  * AppConfig.Instance.dialogsMulty;
					new_pos.y = _target_go.transform.localPosition.y - 140 * AppConfig.Instance.dialogsMulty - arrow_move_from_border * AppConfig.Instance.dialogsMulty;
					new_pos.z = -5;

					// text
					gameObject.transform.localPosition = new_pos;
					
				}
			break;
			// mist card 1st element
			case 21:	
				// Cases 21 and 22 lay out the same way: 140 plus border below the main target, at
				// its x.
				if (LevelModel.Instance.current_level == 13)
				{
					need_show_me = true;
					
					arrow_go.transform.localRotation = Quaternion.Euler(0, 0, 0);
					arrow_go.transform.localPosition = new Vector3(0,90 + arrow_move_from_border, 0) * AppConfig.Instance.dialogsMulty;
					
					Vector3 new_pos = _main_target_go.transform.localPosition;
					new_pos.y = _main_target_go.transform.localPosition.y - 140 * AppConfig.Instance.dialogsMulty - arrow_move_from_border * AppConfig.Instance.dialogsMulty;
					new_pos.z = -5;
					
					// text
					gameObject.transform.localPosition = new_pos;
					
				}
			break;	
			// mist card 1st element
			case 22:	
				if (LevelModel.Instance.current_level == 13)
				{
					need_show_me = true;
					
					arrow_go.transform.localRotation = Quaternion.Euler(0, 0, 0);
					arrow_go.transform.localPosition = new Vector3(0,90 + arrow_move_from_border, 0) * AppConfig.Instance.dialogsMulty;
					
					Vector3 new_pos = _main_target_go.transform.localPosition;
					new_pos.y = _main_target_go.transform.localPosition.y - 140 * AppConfig.Instance.dialogsMulty - arrow_move_from_border * AppConfig.Instance.dialogsMulty;
					new_pos.z = -5;
					
					// text
					gameObject.transform.localPosition = new_pos;
					
				}
			break;
			// mist card 1st element
			case 23:	
				// Laid out like case 2, pointing down from 195 plus border above the main target.
				if (LevelModel.Instance.current_level == 13)
				{
					need_show_me = true;
					
					arrow_go.transform.localRotation = Quaternion.Euler(0, 0, 180);
					arrow_go.transform.localPosition = new Vector3(0,-90 - arrow_move_from_border, 0) * AppConfig.Instance.dialogsMulty;
					
					Vector3 new_pos = _main_target_go.transform.localPosition;
					new_pos.y = _main_target_go.transform.localPosition.y + 195 * AppConfig.Instance.dialogsMulty + arrow_move_from_border * AppConfig.Instance.dialogsMulty;
					new_pos.z = -5;
					
					// text
					gameObject.transform.localPosition = new_pos;
					
				}
			break;
			// mist card 1st element
			case 24:	
				if (LevelModel.Instance.current_level == 13)
				{
					need_show_me = true;
					
					arrow_go.transform.localRotation = Quaternion.Euler(0, 0, 180);
					arrow_go.transform.localPosition = new Vector3(0,-90 - arrow_move_from_border, 0) * AppConfig.Instance.dialogsMulty;
					
					Vector3 new_pos = _main_target_go.transform.localPosition;
					// The bubble goes 422 left of the main target and 210 plus border above it.
					new_pos.x = _main_target_go.transform.localPosition.x - 422 * AppConfig.Instance.dialogsMulty;
					new_pos.y = _main_target_go.transform.localPosition.y + 210 * AppConfig.Instance.dialogsMulty + arrow_move_from_border * AppConfig.Instance.dialogsMulty;
					new_pos.z = -5;
					
					// text
					gameObject.transform.localPosition = new_pos;
					
					// Screens narrower than 1.4:1 move the arrow by (-130,50) and the bubble the
					// opposite way. For example, 4:3 is 1.33 and shifts; 16:9 is 1.78 and does
					// not.
					if (((float)Screen.width / (float)Screen.height)< 1.4f)
					{
						arrow_go.transform.localPosition += new Vector3(-130, 50, 0) * AppConfig.Instance.dialogsMulty;
						gameObject.transform.localPosition += new Vector3(130, -50, 0) * AppConfig.Instance.dialogsMulty;
					}
				}
			break;
			}
			
			// A view hidden by an earlier call shows again when this call matches.
			NGUITools.SetActive(gameObject, need_show_me);
			
			
			////////// common animation for first and second arrow
			Vector3 tween_to = arrow_go.transform.localPosition;
			
			// Here z is the quaternion component, 0 at 0° and 1 at 180° about z, so those arrows
			// bob along y. Case 4's 90° arrow gives about 0.71 and bobs along x.
			if (arrow_go.transform.localRotation.z == 0 || arrow_go.transform.localRotation.z == 1)
			{
				tween_to.y += _direction * _step;
				
			}else{
				tween_to.x += _direction * _step;
			}
			
	
			// Starts even when the object was just hidden. With step 10 the arrow goes from its
			// place p to p+10, then MoveArrow takes it back to p, and so on, one second per move.
			TweenPosition tween = TweenPosition.Begin(arrow_go, 1f, tween_to); 
			
			// Call MoveArrow after a tween, once even when DressMe is called again
			tween.onFinished -= MoveArrow; 
			tween.onFinished += MoveArrow; 
			
			// The second arrow always bobs along y, in step with the first.
			if (NGUITools.GetActive(arrow_2_go))
			{
				tween_to = arrow_2_go.transform.localPosition;
				tween_to.y += _direction * _step;
				TweenPosition.Begin(arrow_2_go, 1f, tween_to);
			}
			
			
			
			// Flipped so that the first MoveArrow moves back.
			_direction = -_direction;
			///////////
		}
		
	}

	// Animate the tweener
	void MoveArrow( UITweener ui_tweener )
	{
		
		// Remove the earlier onFinished event so that it doesn't get called again
		ui_tweener.onFinished -= MoveArrow; 
		
		// Only the first arrow's tweens carry this handler, so this is arrow_go; the second arrow
		// is moved from here in step with it.
		GameObject arrow = ui_tweener.gameObject;
		
		Vector3 tween_to = arrow.transform.localPosition;
		if (arrow.transform.localRotation.z == 0 || arrow.transform.localRotation.z == 1)
		{
			tween_to.y += _direction * _step;
			
		}else{
			tween_to.x += _direction * _step;
		}

		TweenPosition tween = TweenPosition.Begin(arrow, 1f, tween_to); 
		
		// Call MoveArrow after a tween
		tween.onFinished += MoveArrow; 
		
		if (NGUITools.GetActive(arrow_2_go))
		{
			// Reads the second arrow's current position, so it swings between the same two points
			// as the first.
			tween_to = arrow_2_go.transform.localPosition;
			tween_to.y += _direction * _step;
			TweenPosition.Begin(arrow_2_go, 1f, tween_to);
		}
		
		// Each flip reverses the next 10-unit move, keeping the arrow between its start and start
		// plus 10.
		_direction = -_direction;
	}
}
