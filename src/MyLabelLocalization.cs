/*
 * On Awake, replaces the sibling UILabel's text with the localized string for key, when both
 * exist.
 */
using UnityEngine;

public class MyLabelLocalization : MonoBehaviour {

	public string key;
	UILabel label;
	void Awake () {
		label = GetComponent<UILabel>();
		if(label != null && !string.IsNullOrEmpty(key))
		{
			label.text = UIManager.GetInstance().myText.GetText(key);
		}

	}
}
