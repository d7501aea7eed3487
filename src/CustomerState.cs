/*
 * Customer moods ordered from HAPPY to FURIOUS, with NONE at zero.
 */
using UnityEngine;

public enum CustomerState
{
	NONE = 0,
	HAPPY,
	NEUTRAL,
	IRRITATED,
	ANGRY,
	FURIOUS
}
