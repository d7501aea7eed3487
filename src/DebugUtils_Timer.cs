/*
 * Records this object's Awake and Start moments in the DebugUtils time log.
 */
using UnityEngine;

public class DebugUtils_Timer : MonoBehaviour
{
	void Awake()
	{
		DebugUtils.TimeLog_Log(gameObject.name + " Awake()");
	}
	
	void Start()
	{
		DebugUtils.TimeLog_Log(gameObject.name + " Start()");
	}
}
