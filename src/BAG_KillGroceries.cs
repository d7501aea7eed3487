/*
 * A trigger that destroys any rigidbody entering it, first taking groceries off the conveyor and
 * firing the fell-off event on conveyor edges.
 */
using UnityEngine;

public class BAG_KillGroceries : MonoBehaviour {
	public bool conveyorEdge;

	void OnTriggerEnter(Collider other) {
		if(other.attachedRigidbody != null) {
			BAG_Grocery g = other.attachedRigidbody.GetComponent<BAG_Grocery>();
			if(g != null) {
				Managers.Game.currentShift.conveyor.RemoveGrocery(g);
				if(conveyorEdge) {
					Managers.Events.FireEvent(new EventGroceryFellOffConveyor(g.groceryData));
				}
			}
			
			// Runs for every rigidbody that enters, grocery or not.
			Object.Destroy(other.attachedRigidbody.gameObject);
		}
	}
}
