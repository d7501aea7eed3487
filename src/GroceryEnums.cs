using UnityEngine;

///////////////////////////////////////////////////////
///
/// enums for Conveyor belt direction and grocery
/// rotation mode, as well as Grocery state
///
///////////////////////////////////////////////////////

public enum Direction
{
	RIGHT = 0,
	LEFT,
	ABOVE,
	BELOW
}

public enum Orientation
{
	UP = 0,
	RIGHT,
	DOWN,
	LEFT
}

public enum RotationMode
{
	CLOCKWISE = 0,
	COUNTERCLOCKWISE,
	RANDOM,
	NONE
}

public enum GroceryState
{
	NONE = 0,
	ONCONVEYOR,
	DRAGGED,
	RELEASED
}

public enum ReactionType
{
	Idle = 0,
	LookLeft,
	LookRight,
	LookUp,
	LookDown,
	FallImpact,
	Nervous,
	Dizzy,
	CrushedOther,
	Other,
	Default
}
