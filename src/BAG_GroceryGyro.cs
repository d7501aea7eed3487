/*
 * Drives the gravity of a chosen set of groceries by device tilt. Start stores the first
 * accelerometer reading. Update measures the signed angle from that reading each frame and turns
 * it into a sideways gravity component. SetAffectedGroceries builds the set from grocery data
 * owners, adding each owner once. OnDisable puts the groceries back on world gravity.
 */
using System.Collections.Generic;
using UnityEngine;

public class BAG_GroceryGyro : MonoBehaviour 
{
	public List<BAG_Grocery> affectedGroceries;
	public Vector3 initialReading;
	public Vector3 initialGravity;

	void Start()
	{
		initialGravity = Physics.gravity;
		initialReading = Input.acceleration;
	}
	
	void OnDisable() {
		if(affectedGroceries != null) {
			foreach(BAG_Grocery grocery in affectedGroceries) {
				grocery.gravity = Physics.gravity;
			}
		}
	}

	void Update()
	{
		// A zero reading, as when no accelerometer is present, leaves gravity unchanged.
		if(affectedGroceries != null && Input.acceleration != Vector3.zero)
		{
			Vector3 accel = Input.acceleration;

			// The angle is given the sign of the turn from the first reading (the z of their cross
			// product), so tilting either way gives opposite x gravity.
			float accelAngle = Vector3.Angle(initialReading, accel);
			Vector3 turnAxis = Vector3.Cross(initialReading, accel);
			turnAxis.Normalize();
			float turnAxisZ = turnAxis.z;
			if(turnAxisZ != 0)
			{
				accelAngle *= turnAxisZ/Mathf.Abs(turnAxisZ);
			}
			
			Vector3 gravity = Vector3.down;
			// Maps -45 to 45 degrees linearly onto x from -1 to 1, then multiplies by 30. For
			// example, 22.5 degrees gives x = 15. Lerp clamps, so beyond ±45 degrees x stays at
			// ±30.
			gravity.x = Mathf.Lerp(-1, 1, (accelAngle+45f)/90f);
			gravity.y = -1;
			gravity.x *= 30;
			gravity.y *= Mathf.Abs(Physics.gravity.y);

			foreach(BAG_Grocery grocery in affectedGroceries)
			{
				grocery.gravity = gravity;
			}
		}
	}

	public void SetAffectedGroceries(List<GroceryData> groceryDataList)
	{
		affectedGroceries = new List<BAG_Grocery>(groceryDataList.Count);
		for(int i = 0; i < groceryDataList.Count; i++)
		{
			BAG_Grocery groceryInstance = groceryDataList[i].owner;
			// Data entries that share an owner add it only once.
			if(!affectedGroceries.Contains(groceryInstance))
			{
				affectedGroceries.Add(groceryInstance);
				groceryInstance.gravity = Physics.gravity;
			}
		}
	}
}
