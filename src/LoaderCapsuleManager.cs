/*
 * Drives a percent loader. Update eases currentSize, shown as a rounded percent, toward
 * currentScore set from outside, and fills activeSprite in step at 0.01 fill per percent until it
 * is full.
 */
using UnityEngine;

public class LoaderCapsuleManager : MonoBehaviour {
	public UISprite activeSprite;
	
	public GameObject backgroundGO;
	
	public UILabel counter;
	
	public int maxScore;
	public int currentScore;
	
	private float currentSize;
	public float activeFillAmount;
	
	private float scoreToFillAmount;
	
	void Start () {
		currentScore = 0;
		
		currentSize = 0;
		activeFillAmount = 0;
		
		counter.text = Mathf.RoundToInt(currentSize).ToString() + "%";
		activeSprite.fillAmount = activeFillAmount;
		
		scoreToFillAmount = 0.01f;
	}
	
	/// <summary>
	/// Reset zeroes the score, size and fill by running Start again.
	/// </summary>
	public void Reset() {
		Start();
	}
	
	void Update () {
		if (activeFillAmount < 1) {
			if(currentScore > currentSize) {
				float scoreDelta = currentScore - currentSize;
				
				float speedMultiplier = 0f;
				
				if(scoreDelta >= 40) {
					speedMultiplier = 25f;
				}
				if(scoreDelta >= 20 && scoreDelta < 40) {
					speedMultiplier = 15;
				}
				if(scoreDelta >= 10 && scoreDelta < 20) {
					speedMultiplier = 5;
				}
				if(scoreDelta < 10) {
					speedMultiplier = 3;
				}
				if(currentScore > 80) {
					speedMultiplier = 30;
				}
				
				// The step grows with the gap: a score of 50 from 0 gives 50/100*25*0.01 = 0.125
				// fill, or 12.5%. The floor below makes every step at least 1%, so a small gap can
				// overshoot currentScore by under 1%.
				float fillAmountDelta = (scoreDelta / 100) * speedMultiplier * scoreToFillAmount;
				
				if(fillAmountDelta < scoreToFillAmount) fillAmountDelta = scoreToFillAmount;
				
				currentSize += fillAmountDelta / scoreToFillAmount;
				if (currentSize > 100) {
					currentSize = 100;
				}
            
				counter.text = Mathf.RoundToInt(currentSize).ToString() + "%";
            
				activeFillAmount += fillAmountDelta;
            
				if (activeFillAmount > 1) {
					activeFillAmount = 1;
				}
            
				activeSprite.fillAmount = activeFillAmount;
			}
		}
	}
}
