/*
 * Moves a queue of groceries rightward along the belt and removes any that pass the laser or the
 * end collider. List order is queue order: index 0 is the front, nearest the right end, and
 * AddGrocery appends new arrivals at the back. Each frame, Update runs the speed timers, then
 * MoveConveyor advances groceries that keep their spacing from the one ahead, then
 * UpdateConveyorDeaths removes those past the kill lines. Spawning goes through the child
 * BAG_GrocerySpawner, gated by ReadyToSpawnGrocery, and the shift settings read in Start set the
 * speed, the delays and whether the laser is used.
 */
using UnityEngine;
using System.Collections.Generic;

public class BAG_Conveyor : MonoBehaviour 
{
	/// <summary>
	/// Minimum x gap kept between neighbouring groceries while they advance.
	/// </summary>
	private const float DISTANCE_BETWEEN_GROCERIES = 1.5f;
	/// <summary>
	/// How close the front grocery's right edge may come to rightEnd before it stops.
	/// </summary>
	private const float DISTANCE_CONVEYOR_END = 1f;
	
	public GameObject laser;
	public UIPanel laserPanel;
	public BoxCollider conveyorEnd;

	private BAG_GrocerySpawner grocerySpawner;
	private List<BAG_Grocery> groceriesOnConveyor;

	private Vector3 rightEnd;
	private Vector3 leftEnd;

	private float speed;
	private float startDelay;
	private float accelerationDelay;
	
	private bool laserActive;
	private Bounds laserBounds;
	private AudioClip laserKillSound;
	
	//---------------------------------------------------------------------------
	void Awake ()
	{
		groceriesOnConveyor = new List<BAG_Grocery>();
		grocerySpawner = GetComponentInChildren<BAG_GrocerySpawner>();
		
		// The max corner of the first collider on this object or its children, pulled in to the x
		// of the viewport's (1,1) corner when that lies further left, so the queue stops inside
		// the view.
		rightEnd = GetComponentInChildren<Collider>().bounds.max;
		Vector3 camWorldBottomRight = Camera.main.ViewportToWorldPoint(Vector3.one);
		if( camWorldBottomRight.x < rightEnd.x )
		{
			rightEnd.x = camWorldBottomRight.x;
		}
		leftEnd = grocerySpawner.transform.position;
	}
	
	//---------------------------------------------------------------------------
	void Start () 
	{
		// With no current shift the speed and delays stay zero and laserActive stays false, so the
		// laser never kills.
		if( Managers.Game.currentShift != null )
		{
			startDelay = Managers.Game.currentShift.conveyorSettings.delayBeforeConveyorStarts;
			speed = Managers.Game.currentShift.conveyorSettings.conveyorSpeed;
			accelerationDelay = Managers.Game.currentShift.conveyorSettings.delayUntilAcceleration;
			if( !Managers.Game.currentShift.conveyorSettings.addDeathTrap )
			{
				laser.SetActiveRecursively( false );
				laserActive = false;
			}
			else 
			{
				laserActive = true;
				laserBounds = laser.collider.bounds;
				laserPanel.BringIn();
				laserKillSound = (AudioClip)ResourceManager.gameplayBundle.RetrieveAsset( "BAG_SFX_Event_LaserKill_03" );
			}
		}
	}
	
	//---------------------------------------------------------------------------
	void Update () 
	{
		if( Managers.Game.currentShift != null && Managers.Game.currentShift.gameplayState != GameplayState.INTRO )
		{
			// The timers run one after another: startDelay first, which also holds back spawning,
			// then accelerationDelay, and then speed grows by conveyorAcceleration per second
			// until it reaches maxConveyorSpeed, possibly passing it by one frame's step.
			// Groceries move at the current speed during both delays.
			if( startDelay > 0 )
			{
				startDelay -= Time.deltaTime;
			}
			else if( accelerationDelay > 0 )
			{
				accelerationDelay -= Time.deltaTime;
			}
			else if( speed < Managers.Game.currentShift.conveyorSettings.maxConveyorSpeed )
			{
				speed += ( Managers.Game.currentShift.conveyorSettings.conveyorAcceleration * Time.deltaTime );
			}
		}
		// Movement and kills run every frame, INTRO included; only the timers above wait for it.
		MoveConveyor(); 
		UpdateConveyorDeaths(); 
	}
	
	//---------------------------------------------------------------------------
    void MoveConveyor()
	{
		if( Managers.Game.currentShift != null && Managers.Game.currentShift.gameplayState != GameplayState.RESULTS )
		{
			// Each grocery only looks at the one or two ahead of it in the list, so list order
			// must match order on the belt.
			for( int i = 0; i < groceriesOnConveyor.Count; i++ )
			{
				if( groceriesOnConveyor[i].state == GroceryState.ONCONVEYOR )
				{
					bool shouldMoveGrocery = false;
					
					// Example: with rightEnd.x at 10, the front grocery stops once its max.x
					// reaches 9.
					if( i == 0 )
					{
						if( ( rightEnd.x - groceriesOnConveyor[i].GetColliderBounds().max.x ) > DISTANCE_CONVEYOR_END )
						{
							shouldMoveGrocery = true;
						}
					}
					else 
					{
						// A grocery ahead in any state other than ONCONVEYOR or DRAGGED holds this
						// one still.
						if( groceriesOnConveyor[i-1].state == GroceryState.ONCONVEYOR )
						{
							float distanceToGroceryInFront = groceriesOnConveyor[i-1].GetColliderBounds().min.x - groceriesOnConveyor[i].GetColliderBounds().max.x;
							if( distanceToGroceryInFront > DISTANCE_BETWEEN_GROCERIES )
							{
								shouldMoveGrocery = true;
							}
						}
						else if( groceriesOnConveyor[i-1].state == GroceryState.DRAGGED )
						{
							// A dragged grocery still reserves its conveyorBounds width in the
							// queue. Example: a width of 2 lets the next grocery move only while
							// it is more than 1 + 2 + 1.5 = 4.5 from rightEnd.
							if( i == 1 )
							{
								// Grocery next in line.
								float distanceToConveyorEnd = rightEnd.x - groceriesOnConveyor[i].GetColliderBounds().max.x;
								if( distanceToConveyorEnd > ( DISTANCE_CONVEYOR_END + groceriesOnConveyor[i-1].conveyorBounds.size.x + DISTANCE_BETWEEN_GROCERIES ) )
								{
									shouldMoveGrocery = true;
								}
							}
							else 
							{
								// Grocery is with dragged grocery and another on the conveyor.
								float distanceToPreviousGrocery = groceriesOnConveyor[i-2].GetColliderBounds().min.x - groceriesOnConveyor[i].GetColliderBounds().max.x;
								// The gap to the grocery two ahead must exceed two spacings plus
								// the dragged width, for example 1.5 * 2 + 2 = 5.
								if( distanceToPreviousGrocery > ( DISTANCE_BETWEEN_GROCERIES * 2.0f + groceriesOnConveyor[i-1].conveyorBounds.size.x ) )
								{
									shouldMoveGrocery = true;
								}
							}
						}
					}
					
					// Edge conveyors ignore spacing: every grocery on the belt moves during
					// PLACEMENT and none moves otherwise.
					if( Managers.Game.currentShift.conveyorSettings.conveyorType == ConveyorType.Edge )
					{
						if( Managers.Game.currentShift.gameplayState == GameplayState.PLACEMENT )
						{
							shouldMoveGrocery = true;
						}
						else
						{
							shouldMoveGrocery = false;
						}
					}
					
					if( shouldMoveGrocery )
					{
						Vector3 nextPos = groceriesOnConveyor[i]._transform.position;
						nextPos.x += speed * Time.deltaTime;
						groceriesOnConveyor[i]._transform.position = nextPos;
					}
					groceriesOnConveyor[i]._transform.position = CalculateYZPlacement(groceriesOnConveyor[i]);
				}
			}
		}
	}
	
	//---------------------------------------------------------------------------
	void UpdateConveyorDeaths()
	{
		// Runs from the back so that removing the current entry during the loop does not skip the
		// next one.
		for( int i = groceriesOnConveyor.Count - 1; i >= 0; i-- )
		{
			bool shouldKill = false;
			bool shouldPlayVFX = false;
			
			if( groceriesOnConveyor[i].state == GroceryState.ONCONVEYOR )
			{
				Bounds bounds = groceriesOnConveyor[i].GetColliderBounds();
				
				// Laser Kill.
				if( bounds.max.x > laserBounds.min.x && laserActive )
				{
					shouldKill = true;
					shouldPlayVFX = true;
				}
				
				// End of Conveyor Kill.
				if( bounds.max.x > conveyorEnd.bounds.min.x )
				{
					// Checked after the laser, so a grocery past both kill lines is removed
					// without the broken-grocery effect or the laser sound.
					shouldKill = true;
					shouldPlayVFX = false;
				}
				
				if( shouldKill )
				{
					Managers.Events.FireEvent( new EventGroceryFellOffConveyor( groceriesOnConveyor[i].groceryData ) );
					groceriesOnConveyor[i].fragility.shouldBeDestroyed = true;
					if( shouldPlayVFX )
					{
						groceriesOnConveyor[i].fragility.PlayBrokenGroceryVFX();	
						Managers.Audio.PlaySound( laserKillSound );
					}
					if( groceriesOnConveyor[i] == Managers.GroceryDrag.draggedGrocery )
					{
						Managers.GroceryDrag.StopDragging();
					}
					Managers.Game.currentShift.conveyor.RemoveGrocery( groceriesOnConveyor[i] );
				}

			}
		}
	}
	
	//---------------------------------------------------------------------------
	public Vector3 CalculateYZPlacement( BAG_Grocery grocery )
	{
		Bounds bounds;
		// A dragged grocery is placed with the bounds stored when it joined the conveyor, not
		// where it is being held.
		if( grocery.state == GroceryState.DRAGGED )
		{
			bounds = grocery.conveyorBounds;
		}
		else 
		{
			bounds = grocery.GetColliderBounds();
		}
		Vector3  newPosition = bounds.center; 
		newPosition.z =  transform.position.z;
		// The bottom of the bounds rests at the conveyor's y and z matches the conveyor, while x
		// keeps the bounds centre.
		newPosition.y = transform.position.y + bounds.extents.y;
		return grocery.CenterToTransformPoint( newPosition );
	}
	
	//---------------------------------------------------------------------------
	public float CalculateXPlacement( BAG_Grocery grocery, Vector3 defaultPos )
	{
		// Normal Position.
		float newPos = defaultPos.x;
		
		if( groceriesOnConveyor.Count > 1 )
		{
			for( int i = 0; i < groceriesOnConveyor.Count; i++ )
			{
				if( groceriesOnConveyor[i] == grocery && groceriesOnConveyor.Count > 1 )
				{
					// Front: the gap plus half its own width right of the grocery behind. Middle:
					// the midpoint between the right edge of the one behind and the left edge of
					// the one ahead, so 4 and 10 give 7. Back: the gap plus half its width left of
					// the one ahead.
					if( i == 0 )
					{
						// Closest to right conveyor end.
						newPos = groceriesOnConveyor[(i+1)].GetColliderBounds().max.x + DISTANCE_BETWEEN_GROCERIES + groceriesOnConveyor[i].conveyorBounds.extents.x;
					}
					else if ( i > 0 && i < groceriesOnConveyor.Count - 1 )
					{
						// Somewhere in the middle.
						newPos = ( groceriesOnConveyor[(i+1)].GetColliderBounds().max.x + groceriesOnConveyor[(i-1)].GetColliderBounds().min.x ) / 2;
					}
					else if ( i == groceriesOnConveyor.Count - 1 )
					{
						// Furthest from conveyor end.
						newPos = groceriesOnConveyor[(i-1)].GetColliderBounds().min.x - DISTANCE_BETWEEN_GROCERIES - groceriesOnConveyor[i].conveyorBounds.extents.x;
					}
				}
			}
		}
	
		return newPos;
	}
	
	//---------------------------------------------------------------------------
	public void Prepopulate( BAG_Customer customer )
	{
		bool shouldPrePopulate = true;
		// Fills from the right: each grocery's right edge goes at a cursor that starts 1.5 left of
		// rightEnd and then moves left by the grocery's width plus 1.5. Example: rightEnd.x 10 and
		// width 2 centre the first grocery at 7.5 and move the cursor to 6.5.
		Vector3 spawnPosition = rightEnd;		
		spawnPosition.x -= DISTANCE_BETWEEN_GROCERIES;
		
		while( customer.HasGroceries() && shouldPrePopulate )
		{
			BAG_Grocery newGrocery = SpawnGrocery( customer.GetNextGroceryObject() );
			Bounds colliderBounds = newGrocery.GetColliderBounds();
			
			float nextPosX = spawnPosition.x - colliderBounds.extents.x;
			newGrocery.transform.position = new Vector3( nextPosX, transform.position.y, transform.position.z );
			
			spawnPosition.x -= colliderBounds.size.x;
			spawnPosition.x -= DISTANCE_BETWEEN_GROCERIES;
			
			// Whenever the customer has any groceries at least one is placed, and the last one
			// placed may reach past leftEnd.
			if( spawnPosition.x <= leftEnd.x )
			{
				shouldPrePopulate = false;
			}
		}
	}

	//---------------------------------------------------------------------------
	public void AddGrocery( BAG_Grocery grocery )
	{
		groceriesOnConveyor.Add( grocery );
		grocery.isLastGrocery = false;

		// This snapshot is the width a dragged grocery later reserves in the queue.
		grocery.conveyorBounds = grocery.GetColliderBounds();
		if( groceriesOnConveyor.Count > 1 )
		{
			// A grocery closer than the spacing to the one ahead is moved left through
			// CalculateXPlacement, ending up the gap plus half its width behind that grocery.
			if( ( grocery.conveyorBounds.max.x + DISTANCE_BETWEEN_GROCERIES ) > ( groceriesOnConveyor[groceriesOnConveyor.Count-2].GetColliderBounds().min.x ) )
			{
				Vector3 groceryPosition = grocery.transform.position;
				groceryPosition.x = CalculateXPlacement( grocery, groceryPosition );
				grocery.transform.position = groceryPosition;
			}
		}
	}
	
	//---------------------------------------------------------------------------
	public void RemoveGrocery( BAG_Grocery grocery )
	{
		bool removedFromList = groceriesOnConveyor.Remove( grocery );
		if( removedFromList )
		{
			// isLastGrocery is set only when this removal empties the conveyor and the shift
			// reports that it has reached its end.
			if( groceriesOnConveyor.Count < 1 )
			{
				if( Managers.Game.currentShift.ReachedShiftEnd() )
				{
					grocery.isLastGrocery = true;
				}
			}
			else 
			{
				grocery.isLastGrocery = false;
			}
		}
	}
	
	//---------------------------------------------------------------------------
	public bool ReadyToSpawnGrocery()
	{
		bool readyToSpawn = false;
		if( startDelay <= 0.0f )
		{
			readyToSpawn = grocerySpawner.SpawnReady();	
		}
		return readyToSpawn;
	}
	
	//---------------------------------------------------------------------------
	public BAG_Grocery SpawnGrocery( GameObject groceryPrefab )
	{
		GameObject newGrocery = grocerySpawner.SpawnGrocery( groceryPrefab );
		BAG_Grocery newGroceryComponent = newGrocery.GetComponent<BAG_Grocery>();
		
		AddGrocery( newGroceryComponent );
		
		return newGroceryComponent;
	}
	
	//---------------------------------------------------------------------------
	public bool HasGroceries()
	{
		return ( groceriesOnConveyor.Count > 0 );
	}
}
