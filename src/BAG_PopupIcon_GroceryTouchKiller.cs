/*
 * In Awake, removes from each listed grocery its Collision_Dynamic and Collision_Placement
 * children, its Rigidbody and its BAG_Fragility; a missing child makes it throw.
 */
using UnityEngine;
using System.Collections.Generic;

public class BAG_PopupIcon_GroceryTouchKiller : MonoBehaviour {
	public List<BAG_Grocery> groceries;
	
	private void Awake() {
		for (int i = 0; i < groceries.Count; i++) {
			Destroy(groceries[i].transform.FindChild("Collision_Dynamic").gameObject);
			Destroy(groceries[i].transform.FindChild("Collision_Placement").gameObject);
			Destroy(groceries[i].GetComponent<Rigidbody>());
			Destroy(groceries[i].GetComponent<BAG_Fragility>());
		}
	}
}
