/*
 * Loads the BAG_Frontend scene as soon as this object awakes.
 */
using UnityEngine;

public class BAG_StartUp : MonoBehaviour 
{
	void Awake()
	{
		Application.LoadLevel("BAG_Frontend");
	}
}
