/*
 * Calls BringIn on the attached UIPanel once, when the object starts.
 */
using UnityEngine;

public class BringInPanel : MonoBehaviour {

	void Start () {
	
		GetComponent<UIPanel>().BringIn();
	
	}
}
