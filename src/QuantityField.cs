/*
 * Shows a positive count with its background, brought forward to z -1; zero or negative hides both
 * the background and the label.
 */
using UnityEngine;

public class QuantityField : MonoBehaviour {
	
	public GameObject bg;
	public GameObject label;
	
	public void ShowQuantity(int quantity) {
		if (quantity > 0) {
			NGUITools.SetActive(bg, true);
			NGUITools.SetActive(label, true);
			
			UILabel mylabel = label.GetComponent<UILabel>();
			mylabel.text = quantity.ToString();
			Vector3 temp = transform.localPosition;
			temp.z = -1;
			transform.localPosition = temp;
		} else {
			NGUITools.SetActive(bg, false);
			NGUITools.SetActive(label, false);
		}
	}
}
