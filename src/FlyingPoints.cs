/*
 * Shows a text on a label, given through DressMe before or after Start; Start applies the stored
 * string again so an earlier DressMe is kept.
 */
using UnityEngine;

public class FlyingPoints : MonoBehaviour {
	
	public GameObject label_go;
	private string _label_string = string.Empty;
	
	// Use this for initialization
	void Start () {
		UILabel label = label_go.GetComponent<UILabel>();
		label.text = _label_string;
		
	}
	
	public void DressMe(string label_string)
	{
		_label_string = label_string;
		UILabel label = label_go.GetComponent<UILabel>();
		label.text = _label_string;
		label.MakePixelPerfect();
	}
	

}
