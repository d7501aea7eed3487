/*
 * Holds a star goal and the goal prefabs set in the editor.
 */
using UnityEngine;

public class BAG_GoalList : MonoBehaviour
{
    public BAG_StarGoal starGoal;
	public GameObject[] goals;
}
