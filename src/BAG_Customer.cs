/*
 * Hands out a customer's grocery prefabs one at a time and records the bags finished while the
 * component is enabled. GetNextGroceryObject draws from a working copy of the groceries array, in
 * order or at random, and removes or refills entries according to the looping and removal flags.
 * HasGroceries is always true for a looping list. BeginCustomer and EndCustomer toggle enabled,
 * which subscribes or unsubscribes OnBagFinished, and fire the start and finish events.
 */
using UnityEngine;
using System.Collections.Generic;

public class BAG_Customer : MonoBehaviour 
{
	public CustomerData customerData;
	public bool loopingGroceryList;
	public bool randomGroceries;
	public bool removeFromListWhenSpawned;
	
	public GameObject[] groceries;
	private List<GameObject> groceriesToBeSpawned;
	
	//---------------------------------------------------------------------------
	void Awake () 
	{
		// Duplicate the list of groceries that we are going to spawn in game.
		groceriesToBeSpawned = new List<GameObject>( groceries );
	}
	
	//---------------------------------------------------------------------------
	void Start () 
	{
	}
	
	//---------------------------------------------------------------------------
	void OnEnable () 
	{
		Managers.Events.AddListener( OnBagFinished, EventKind.EventBagFinished );
	}
	
	//---------------------------------------------------------------------------
	void OnDisable () 
	{
		Managers.Events.RemoveListener( OnBagFinished, EventKind.EventBagFinished );
	}
	
	//---------------------------------------------------------------------------
	void OnBagFinished( EventBase evt )
	{
		// userInfo is cast to BagData, and the cast throws for any other payload.
		BagData bagData = (BagData)evt.userInfo;
		customerData.bags.Add( bagData );
	}
	
	//---------------------------------------------------------------------------
	public void BeginCustomer() 
	{
		enabled = true;
		Managers.Events.FireEvent( new EventBase( EventKind.EventCustomerStarted ) );
	}

	//---------------------------------------------------------------------------
	public void EndCustomer()
	{
		enabled = false;
		Managers.Events.FireEvent( new EventBase( EventKind.EventCustomerFinished, customerData ) );
	}
	
	//---------------------------------------------------------------------------
	public GameObject GetNextGroceryObject()
	{
		GameObject groceryToBeSpawned;
		if( randomGroceries ) 
		{
			int randomGroceryIndex = Random.Range( 0, groceriesToBeSpawned.Count );
			groceryToBeSpawned = groceriesToBeSpawned[ randomGroceryIndex ];
		}
		else 
		{
			groceryToBeSpawned = groceriesToBeSpawned[ 0 ];
		}
		
		
		// A looping random list keeps the drawn prefab unless removeFromListWhenSpawned is set, so
		// it can repeat, while every other combination removes it. Example: a non-looping ordered
		// list [A, B] yields A and then B, after which HasGroceries is false.
		if( loopingGroceryList && randomGroceries )
		{
			if( removeFromListWhenSpawned )
			{
				groceriesToBeSpawned.Remove( groceryToBeSpawned );
			}
		}
		else 
		{
			groceriesToBeSpawned.Remove( groceryToBeSpawned );
		}
		
		// If this is a looping list, append the groceryList back onto the groceriesToBeSpawned.
		if( loopingGroceryList && groceriesToBeSpawned.Count <= 0 )
		{
			groceriesToBeSpawned = new List<GameObject>( groceries );
		}
		
		return groceryToBeSpawned;
	}
	
	//---------------------------------------------------------------------------
	public bool HasGroceries()
	{
		if( !loopingGroceryList )
		{
			return ( groceriesToBeSpawned.Count > 0 );
		}
		
		return true;
	}
}
