/*
 * Pulses the icon: alpha swings between 0.4 and 1.6 at one unit per second, and the icon holds
 * full opacity above 1.
 */
using UnityEngine;

public class IBIcon : MonoBehaviour {
	
	public UISprite ring;
	public UISprite icon;
	
	private float alpha = 1;
	private float delta = 1;
	
	void Update()
	{
		alpha += delta * Time.deltaTime;
		if (alpha > 1.6f)
		{
			delta *= -1;
			alpha = 1.6f;
		}
		if (alpha< 0.4f)
		{
			delta *= -1;
			alpha = 0.4f;
		}
		
		// Of each 2.4-second cycle the icon stays fully opaque for 1.2 seconds.
		if (alpha > 1)
		{
			icon.alpha = 1;
			
		}else{
			icon.alpha = alpha;
		}
		
	}
}
