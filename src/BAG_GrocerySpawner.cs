using UnityEngine;

/// <summary>
/// Gates spawning on two conditions: the last spawned grocery has cleared the spawner collider, and
/// the cooldown of timeBetweenSpawns has run out.
/// </summary>
public class BAG_GrocerySpawner : MonoBehaviour 
{
	private bool spawnIsClear;
	private float remainingWaitTime;
	private BAG_Grocery lastSpawnedGrocery;
	
	//---------------------------------------------------------------------------
	void Awake () 
	{
		spawnIsClear = true;
		remainingWaitTime = 0.0f;
	}
	
	//---------------------------------------------------------------------------
	void Update () 
	{
		// A null last grocery (never spawned, or destroyed, since Unity null compares destroyed
		// objects as null) counts as clear.
		if( lastSpawnedGrocery != null )
		{
			// Check last spawned grocery exists.
			if( !lastSpawnedGrocery.isBagged )
			{
				// And its not bagged.
				Bounds colliderBounds = lastSpawnedGrocery.GetColliderBounds();
				
				// Get Next Spawned Object Position and Bounds.
				Vector3 colliderCenter = colliderBounds.center;
				
				// If We are Dragging, Calculate the X Position with the room available on the conveyor.
				if( lastSpawnedGrocery.state == GroceryState.DRAGGED )
				{
					// A dragged grocery is measured at the belt slot it would return to, not where
					// the finger holds it, so the slot keeps blocking spawns.
					colliderCenter.x = Managers.Game.currentShift.conveyor.CalculateXPlacement( lastSpawnedGrocery, lastSpawnedGrocery.transform.position  );
					colliderBounds.center = colliderCenter;
				}
				
				// Check if theres enough room next to the previously spawned grocery
				if( colliderBounds.min.x < collider.bounds.max.x )
				{
					spawnIsClear = false;
				}
				else 
				{
					spawnIsClear = true;
				}
			}
			else 
			{
				spawnIsClear = true;
			}
		}
		else 
		{
			spawnIsClear = true;
		}
		
		// Or If the spawner is ready to spawn the next one.
		if( remainingWaitTime > 0 ) 
		{
			remainingWaitTime -= Time.deltaTime;
		}
	}
	
	//---------------------------------------------------------------------------
	public bool SpawnReady()
	{
		return ( spawnIsClear && remainingWaitTime <= 0.0f );
	}
	
	//---------------------------------------------------------------------------
	public GameObject SpawnGrocery( GameObject groceryPrefab )
	{
		// Spawned at the spawner position with the prefab's own rotation.
		GameObject newGameObject = Instantiate( groceryPrefab, transform.position, groceryPrefab.transform.rotation ) as GameObject;
		if( newGameObject == null )
		{
			Debug.LogError( "Conveyor failed to spawn next grocery in BAG_Conveyor.SpawnGrocery." );
			return null;
		}
		lastSpawnedGrocery = newGameObject.GetComponent<BAG_Grocery>();
		Managers.Events.FireEvent( new EventBase( EventKind.EventGrocerySpawned, lastSpawnedGrocery ) );
		
		// The "(Clone)" suffix is stripped so the name matches the prefab.
		newGameObject.name = groceryPrefab.name;
		
		foreach( Transform child in lastSpawnedGrocery.transform )
		{
			// Dynamic collision children are disabled while the grocery is on the belt.
			if( child.tag == "Collision_Dynamic" )
			{
				child.gameObject.SetActiveRecursively( false );
			}
		}

		lastSpawnedGrocery.GotoState( GroceryState.ONCONVEYOR );
		
		// Not clear until Update next measures the new grocery.
		spawnIsClear = false;
		remainingWaitTime = Managers.Game.currentShift.conveyorSettings.timeBetweenSpawns;
		
		return newGameObject;
	}
}
