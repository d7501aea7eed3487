/*
 * Holds the customer prefabs set in the editor, with no logic.
 */
using UnityEngine;

public class BAG_CustomerList : MonoBehaviour 
{
	public GameObject[] customers;
}
