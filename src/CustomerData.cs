/*
 * Serializable record of a customer's finished bags, hidden in the inspector.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CustomerData
{
	[HideInInspector]
	public List<BagData> bags;
}
