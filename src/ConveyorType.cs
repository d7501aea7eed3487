/*
 * Names three conveyor belt kinds, numbered from zero by default.
 */
using UnityEngine;

public enum ConveyorType
{
	Stops,
	Edge,
	Circular
}
