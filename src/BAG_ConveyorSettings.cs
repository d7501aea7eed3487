/*
 * Holds conveyor setup values set in the Unity inspector: start delays, acceleration, spawn
 * interval and speeds; it has no behaviour of its own.
 */
using UnityEngine;

public class BAG_ConveyorSettings : MonoBehaviour
{	
	public ConveyorType conveyorType;
	public bool prepopulateConveyor = false;
	public bool addDeathTrap = false;
	
	public float delayBeforeConveyorStarts = 0.0f;
	public float delayUntilAcceleration = 0.0f;
	public float conveyorAcceleration = 0.0f;
	
	public float timeBetweenSpawns = 2.0f;
	public float conveyorSpeed = 2.0f;
	public float maxConveyorSpeed = 8.0f;
}
