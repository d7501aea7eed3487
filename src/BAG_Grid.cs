using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Occupancy grid for a bag. Each cell [x, y] holds the grocery covering it, with y = 0 as the
/// bottom row. The grid is rebuilt every frame from grocery bounds, and this data drives placement
/// checks, drop reservations, neighbour grouping and the fullness checks.
/// </summary>
public class BAG_Grid : MonoBehaviour 
{
	public int gridX = 8;
	public int gridY = 12;
	/// <summary>
	/// Extra overflow rows above the bag interior. Both arrays get gridY + cellsAboveBag rows; with
	/// the defaults that is 8 columns by 14 rows.
	/// </summary>
	public int cellsAboveBag = 2;
	/// <summary>
	/// Rewritten on every LateUpdate by Rescan. Between rescans it reflects the positions from the
	/// previous frame.
	/// </summary>
	public BAG_Grocery[,] grid;
	/// <summary>
	/// Cells held for groceries that are about to drop. Flush copies them into grid, so a reserved
	/// cell reads as occupied in every grid-based check.
	/// </summary>
	public BAG_Grocery[,] reservedGrid;
	/// <summary>
	/// Starts true so the first PLACEMENT or INTRO frame runs CheckGroupings once.
	/// </summary>
	private bool gridHasChanged = true;
	private BAG_Bag bag;
	/// <summary>
	/// Latch that lets EventBagMinFull fire once per rise above the minimum fullness.
	/// </summary>
	private bool isMinFull;
	private float timer;
	private Transform _transform;
	/// <summary>
	/// Scratch values filled by out parameters and the row and column helpers, reused across calls.
	/// </summary>
	private Bounds _temp_bounds = new Bounds();
	private Vector3 _temp_vector3 = new Vector3();

	private void Awake() 
	{
		// The arrays are sized from the inspector values at Awake; changing gridX or gridY later
		// does not resize them.
		grid = new BAG_Grocery[gridX, gridY + cellsAboveBag];
		reservedGrid = new BAG_Grocery[gridX, gridY + cellsAboveBag];
		// Requires a BAG_Bag on the parent, whose bagData supplies the grocery list.
		bag = transform.parent.GetComponent<BAG_Bag>();
		_transform = GetComponent<Transform>();

		StartCoroutine(CheckBagFullness());
	}

	// Update is called once per frame
	void Update() 
	{
		if(Managers.Game.currentShift != null)
		{
			switch(Managers.Game.currentShift.gameplayState)
			{
			// In these states groupings are recomputed only after GridHasChanged was called.
			case GameplayState.PLACEMENT:
			case GameplayState.INTRO:
				if(gridHasChanged)
				{
					CheckGroupings();
					gridHasChanged = false;
				}
				break;
			// During BAGCHECK groupings are recomputed about every half second, whether or not
			// anything changed.
			case GameplayState.BAGCHECK:
				timer += Time.deltaTime;
				if (timer > 0.5f) 
				{
					CheckGroupings();
					timer = 0;
				}
				break;
			}
		}

	}

	/// <summary>
	/// Runs after every Update, so the grid matches the final grocery positions of this frame.
	/// </summary>
	void LateUpdate()
	{
		Rescan();
	}
	/// <summary>
	/// Resets every cell to its reservation, which is null unless ReserveDropSpace claimed it.
	/// </summary>
	private void Flush()
	{
		for (int y = 0; y < grid.GetLength(1); y++) 
		{
			for (int x = 0; x < grid.GetLength(0); x++) 
			{
				grid[x, y] = reservedGrid[x, y];
			}
		}
	}

	/// <summary>
	/// Rebuilds grid from scratch: reservations first, then each grocery's shape, then the dragged
	/// grocery's preview spot.
	/// </summary>
	private void Rescan()
	{
		Flush();
		
		List<GroceryData> groceries = bag.bagData.groceries;
		for (int groceryIndex = 0; groceryIndex < groceries.Count; groceryIndex++) 
		{
			// Bag check maps renderer bounds; other states map collider bounds.
			if(Managers.Game.currentShift.gameplayState == GameplayState.BAGCHECK)
			{
				groceries[groceryIndex].owner.GetRendererBounds(out _temp_bounds);
			}
			else
			{
				groceries[groceryIndex].owner.GetColliderBounds(out _temp_bounds);
			}
			Vector3 localBounds = _transform.InverseTransformPoint(_temp_bounds.min);
			// The +0.1 tolerance absorbs float error: a local min of 2.95 gives cell 3, while 2.85
			// gives cell 2.
			int locationX = Mathf.FloorToInt(localBounds.x + 0.1f);
			int locationY = Mathf.FloorToInt(localBounds.y + 0.1f);
			int sizeY = groceries[groceryIndex].GetShapeHeight();
			int sizeX = groceries[groceryIndex].GetShapeWidth();
			for (int y = locationY; y < locationY + sizeY; y++) 
			{
				for (int x = locationX; x < locationX + sizeX; x++) 
				{
					int relativeX = x - locationX;
					int relativeY = y - locationY;
					// Only cells set to 1 in the shape are painted, so irregular shapes leave gaps
					// for other groceries.
					if(groceries[groceryIndex].GetShapeValue(relativeX, relativeY) == 1)
					{
						// Cells outside the array are dropped, so a grocery partly outside the
						// grid still paints its inside cells.
						if(x >= 0 && y >= 0 && x < grid.GetLength(0) && y < grid.GetLength(1)) 
						{
							// The dragged grocery's real position never overwrites a cell that is
							// already filled, whatever the list order.
							if(Managers.GroceryDrag.draggedGrocery != null && Managers.GroceryDrag.draggedGrocery == groceries[groceryIndex].owner)
							{
								if(grid[x, y] == null)
								{
									grid[x, y] = groceries[groceryIndex].owner;
								}
							}
							else
							{
								grid[x, y] = groceries[groceryIndex].owner;
							}
						}
					}
				}
			}
		}

		// While a drag targets the bag, the dragged grocery is painted at safePosition,
		// overwriting any occupant including reserved cells.
		if(Managers.GroceryDrag.IsDraggingGrocery() && !Managers.GroceryDrag.dropOnConveyor)
		{
			Vector3 draggedLocation = Managers.GroceryDrag.safePosition - Managers.GroceryDrag.draggedGrocery.lowerLeftToTransform;
			Vector3 localStart = _transform.InverseTransformPoint(draggedLocation);
			int locationX = Mathf.FloorToInt(localStart.x + 0.1f);
			int locationY = Mathf.FloorToInt(localStart.y + 0.1f);
			
			for(int y = locationY; y < locationY + Managers.GroceryDrag.draggedGrocery.groceryData.GetShapeHeight(); y++)
			{
				for(int x = locationX; x < locationX + Managers.GroceryDrag.draggedGrocery.groceryData.GetShapeWidth(); x++)
				{
					int relativeX = x - locationX;
					int relativeY = y - locationY;
					if(Managers.GroceryDrag.draggedGrocery.groceryData.GetShapeValue(relativeX, relativeY) == 1)
					{
						if(x >= 0 && y >= 0 && x < grid.GetLength(0) && y < grid.GetLength(1)) 
						{
							grid[x, y] = Managers.GroceryDrag.draggedGrocery;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Only sets a flag; the recheck happens on the next Update in PLACEMENT or INTRO.
	/// </summary>
	public void GridHasChanged()
	{
		gridHasChanged = true;
	}
	/// <summary>
	/// Tests whether the grocery's collider, moved so that its transform sits at position, overlaps
	/// another grocery's shape cells. Cells outside the grid count as free.
	/// </summary>
	public bool IsPositionFree(Vector3 position, BAG_Grocery grocery)
	{
		grocery.GetColliderBounds(out _temp_bounds);
		_temp_bounds.center = position - grocery.centerToTransform;

		Vector3 localBoundsMin = transform.InverseTransformPoint(_temp_bounds.min);
		Vector3 localBoundsMax = transform.InverseTransformPoint(_temp_bounds.max);


		// The inward 0.05 tolerance keeps touching edges from claiming a neighbour cell. For
		// example, a min of 1.98 and a max of 4.02 give cells 2 and 3 only.
		int locationX = Mathf.FloorToInt(localBoundsMin.x + 0.05f);
		int locationY = Mathf.FloorToInt(localBoundsMin.y + 0.05f);
		// Despite their names, sizeX and sizeY are exclusive end cells, not sizes.
		int sizeX = Mathf.CeilToInt(localBoundsMax.x - 0.05f);
		int sizeY = Mathf.CeilToInt(localBoundsMax.y - 0.05f);
		for (int y = locationY; y < sizeY; y++) 
		{
			for (int x = locationX; x < sizeX; x++) 
			{
				int relativeX = x - locationX;
				int relativeY = y - locationY;
				
				if (x >= 0 && y >= 0 && x < grid.GetLength(0) && y < grid.GetLength(1))
				{
					if (grocery.groceryData.GetShapeValue(relativeX, relativeY) == 1 && grid[x, y] != null && grid[x, y] != grocery) 
					{
						return false;
					}
				}
			}
		}
		return true;
	}
	/// <summary>
	/// Polls fullness every 0.5 seconds for the lifetime of this component.
	/// </summary>
	private IEnumerator CheckBagFullness()
	{
		while(true)
		{
			float fullnessPercent = bag.bagData.GetFullnessPercentage(gridX, gridY);
			// A fullness exactly equal to the minimum neither fires the event nor re-arms the
			// latch.
			if(fullnessPercent > bag.bagData.minimumFullnessPercent && !isMinFull && Managers.Game.currentShift.gameplayState != GameplayState.BAGCHECK)
			{
				Managers.Events.FireEvent(new EventBase(EventKind.EventBagMinFull, fullnessPercent));
				isMinFull = true;
			}
			if(fullnessPercent < bag.bagData.minimumFullnessPercent && isMinFull)
			{
				isMinFull = false;
			}
			
			// At 100 percent or more the bag button is pressed on every poll while it exists.
			if(fullnessPercent >= 100.0f && Managers.Game.currentShift.hud.bagButton != null)
			{
				Managers.Game.currentShift.hud.bagButton.Press();
			}
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	//Returns an approximate position that the grocery should go in the bag
	public bool GetNearestValidGridPosition(Vector3 position, BAG_Grocery grocery, Orientation orientation, ref Vector3 nearestGridPosition)
	{
		// The search covers the bag plus two rows above it. When false is returned,
		// nearestGridPosition is left unchanged.
		List<Vector3> validGridLocations = GetValidGridPositions(grocery, orientation, Vector2.zero, new Vector2(gridX, gridY + 2));
		if(validGridLocations.Count == 0)
		{
			return false;
		}
		Vector3 closestPosition = validGridLocations[0];
		float closestPositionDistance = Mathf.Infinity;
		for(int i = 0; i < validGridLocations.Count; i++)
		{
			// Squared distance gives the same ordering as true distance without a square root.
			float positionDistance = (position - validGridLocations[i]).sqrMagnitude;
			if(positionDistance < closestPositionDistance)
			{
				closestPosition = validGridLocations[i];
				closestPositionDistance = positionDistance;
			}
		}

		nearestGridPosition = closestPosition;
		return true;
	}
	//Returns a list of valid transform world positions 
	public List<Vector3> GetValidGridPositions(BAG_Grocery grocery, Orientation orientation)
	{
		return GetValidGridPositions(grocery, orientation, Vector2.zero, new Vector2(gridX, gridY));
	}
	/// <summary>
	/// The loop names are swapped: y walks columns and x walks rows. Each candidate is a lower-left
	/// cell, so with max.x of 8 and a width of 3, columns 0 to 5 are tried.
	/// </summary>
	public List<Vector3> GetValidGridPositions(BAG_Grocery grocery, Orientation orientation, Vector2 min, Vector2 max)
	{
		List<Vector3> validGridLocations = new List<Vector3>();
		int shapeWidth = grocery.groceryData.GetShapeWidth(orientation);
		int shapeHeight = grocery.groceryData.GetShapeHeight(orientation);

		for (int y = (int)min.x; y <= (int)max.x - shapeWidth; ++ y) 
		{
			for (int x = (int)min.y; x <= (int)max.y - shapeHeight; ++ x) 
			{
				if(IsPositionValidForGrocery(grocery, orientation, y, x, shapeWidth, shapeHeight))
				{
					// Adding lowerLeftToTransform in local space turns the lower-left cell into
					// the position for the grocery's transform, which is then converted to world
					// space.
					Vector3 position = new Vector3(y, x, 0);
					position += grocery.lowerLeftToTransform;
					position = transform.TransformPoint(position);
					validGridLocations.Add(position);
				}
			}
		}
		return validGridLocations;
	}
	/// <summary>
	/// Checks one footprint by lower-left cell. Shape cells may not touch another grocery in grid
	/// or reservedGrid. Overflow rows are allowed only if the grocery would rest in them.
	/// </summary>
	private bool IsPositionValidForGrocery(BAG_Grocery grocery, Orientation orientation, int locationX, int locationY, int sizeX, int sizeY)
	{
		bool isInOverflow = false;
		for (int x = locationX; x < locationX + sizeX; x++) 
		{
			for (int y = locationY; y < locationY + sizeY; y++) 
			{
				int relativeX = x - locationX;
				int relativeY = y - locationY;
				// Any cell past gridX or gridY that is still below the overflow ceiling is marked
				// as overflow and skipped, not rejected.
				if (x >= gridX || y >= gridY) 
				{
					if(y >= gridY + cellsAboveBag) //See if grocery is too high above ground
					{
						return false;
					}
					isInOverflow = true; //The check above failed, so the grocery is going into the overflow cells
					continue; //Don't try to check the grid for the cell that's out of range. It would cause an index exception
				}
				if (grocery.groceryData.GetShapeValue(relativeX, relativeY, orientation) == 1 && grid[x, y] != null && grid[x, y] != grocery) 
				{
					return false;
				}
				if (grocery.groceryData.GetShapeValue(relativeX, relativeY, orientation) == 1 && reservedGrid[x, y] != null && reservedGrid[x, y] != grocery) 
				{
					return false;
				}
			}
		}
		if(isInOverflow)
		{
			Bounds gridCheckingBounds = grocery.GetColliderBounds();
			// Moves the bounds so their minimum corner sits on the candidate cell in world space.
			gridCheckingBounds.center = _transform.TransformPoint(new Vector3(locationX, locationY, 0)) + (gridCheckingBounds.center - gridCheckingBounds.min);
			int gridCheckingTopRow = locationY + grocery.groceryData.GetShapeHeight() - 1;
			int estDistanceToGroceriesBelow = GetEstimatedDistanceToGroceriesBelow(grocery, gridCheckingBounds);
			// For example, with gridY 12, locationY 10 and height 3, the top row is 12 and one row
			// is in overflow. The estimated empty gap below must then be at least 1, or the
			// grocery would hover.
			int spacesIntoOverflow = gridCheckingTopRow - (gridY - 1);
			if(estDistanceToGroceriesBelow < spacesIntoOverflow)
			{
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Returns the groceries the given one would land on. Clamping keeps the column range in the
	/// bag and starts scans from row gridY - 2 at most.
	/// </summary>
	public List<BAG_Grocery> GetGroceriesBelow(BAG_Grocery grocery)
	{
		int leftColumn = GetLeftColumn(grocery);
		leftColumn = Mathf.Clamp(leftColumn, 0, gridX - 1);
		
		int rightColumn = GetRightColumn(grocery);
		rightColumn = Mathf.Clamp(rightColumn, 0, gridX - 1);
		
		int bottomRow = GetBottomRow(grocery);
		bottomRow = Mathf.Clamp(bottomRow, 0, gridY - 1);
		
		List<BAG_Grocery> groceriesBelow = new List<BAG_Grocery>();
		int highestCellRowBelow = 0;
		// First pass: in each column, find the first other grocery below and keep the highest such
		// row across all columns.
		for(int x = leftColumn; x <= rightColumn; x++)
		{
			for(int y = bottomRow - 1; y >= 0; y--)
			{
				if(grid[x, y] != null && grid[x, y] != grocery)
				{
					if(y > highestCellRowBelow)
					{
						highestCellRowBelow = y;
					}
					break;
				}
			}
		}
		// Second pass keeps only first-hit groceries at that highest row, each listed once. If
		// nothing lies below, the list is empty.
		for(int x = leftColumn; x <= rightColumn; x++)
		{
			for(int y = bottomRow - 1; y >= 0; y--)
			{
				if(grid[x, y] != null && grid[x, y] != grocery && y == highestCellRowBelow)
				{
					if(!groceriesBelow.Contains(grid[x, y]))
					{
						groceriesBelow.Add(grid[x, y]);
					}
					break;
				}
			}
		}
		
		return groceriesBelow;
	}

	//Returns the amount of empty cells below a grocery
	public int GetDistanceToGroceriesBelow(BAG_Grocery grocery)
	{

		int shortestDistance = 9999;
		for(int y = 0; y < gridY + cellsAboveBag; y++)
		{
			
			for(int x = 0; x < gridX; x++)
			{
				int groceryDistanceToBelow = 0;
				bool groceryFound = false;
				if(grid[x, y] != grocery)
				{
					continue;
				}
				
				for(int y2 = y - 1; y2 >= 0; y2--)
				{
					// Hitting its own cell means this is not a bottom cell, so the column is
					// ignored.
					if(grid[x, y2] == grocery)
					{
						groceryFound = true;
						break;
					}
					
					if(grid[x, y2] != null)
					{
						break;
					}
					
					groceryDistanceToBelow++;
				}
				
				if(!groceryFound && groceryDistanceToBelow < shortestDistance)
				{
					shortestDistance = groceryDistanceToBelow;
				}
			}
		}
		
		return shortestDistance;
	}
	/// <summary>
	/// Same idea as GetDistanceToGroceriesBelow, but it works from given bounds instead of the
	/// grid. That lets IsPositionValidForGrocery test a position the grocery does not occupy.
	/// </summary>
	public int GetEstimatedDistanceToGroceriesBelow(BAG_Grocery grocery, Bounds bounds)
	{
		int shortestDistance = 9999;
		Vector3 localBoundsTopLeft = _transform.InverseTransformPoint(new Vector3(bounds.min.x, bounds.max.y, 0));
		Vector3 localBoundsBottomLeft = _transform.InverseTransformPoint(bounds.min);
		int topLeftX = Mathf.FloorToInt(localBoundsTopLeft.x);
		int topLeftY = Mathf.FloorToInt(localBoundsTopLeft.y);
		int bottomLeftX = Mathf.FloorToInt(localBoundsBottomLeft.x);
		int bottomLeftY = Mathf.FloorToInt(localBoundsBottomLeft.y);
		for(int x = topLeftX; x < topLeftX + grocery.groceryData.GetShapeWidth(); x++)
		{
			int groceryDistanceToBelow = 0;
			for(int y = topLeftY - 1; y >= 0; y--)
			{
				int relativeX = x - bottomLeftX;
				int relativeY = y - bottomLeftY;
				
				// A cell covered by the grocery's own shape resets the count, so counting starts
				// beneath its lowest filled cell in that column.
				if(relativeY >= 0 && grocery.groceryData.GetShapeValue(relativeX, relativeY) == 1)
				{
					groceryDistanceToBelow = 0;
					continue;
				}
				
				// The row check guards scans that start above the array; cells outside the grid
				// count as empty.
				if(y < grid.GetLength(1) && x >= 0 && x < gridX && grid[x, y] != null && grid[x, y] != grocery)
				{
					
					break;
				}
				
				groceryDistanceToBelow++;
			}
			
			if(groceryDistanceToBelow < shortestDistance)
			{
				shortestDistance = groceryDistanceToBelow;
			}
		}
		
		return shortestDistance;
	}
	
	public int GetTopRow(BAG_Grocery grocery)
	{
		return GetTopRow(grocery.GetColliderBounds());
	}
	public int GetTopRow(Bounds bounds)
	{
		_temp_vector3 = _transform.InverseTransformPoint(bounds.max);
		// Rounding the max edge and subtracting one maps a top edge at 5.0 to row 4.
		return Mathf.RoundToInt(_temp_vector3.y) - 1;
	}
	public int GetBottomRow(BAG_Grocery grocery)
	{
		return GetBottomRow(grocery.GetColliderBounds());
	}
	public int GetBottomRow(Bounds bounds)
	{
		_temp_vector3 = _transform.InverseTransformPoint(bounds.min);
		// Ceil less a small tolerance: a min of 2.0001 is still row 2, but a min of 2.4 is treated
		// as row 3.
		return Mathf.CeilToInt(_temp_vector3.y - 0.05f);
	}
	public int GetRightColumn(BAG_Grocery grocery)
	{
		return GetRightColumn(grocery.GetColliderBounds());
	}
	public int GetRightColumn(Bounds bounds)
	{
		_temp_vector3 = _transform.InverseTransformPoint(bounds.max);
		// Same mapping as GetTopRow: a right edge at 3.0 gives column 2.
		return Mathf.RoundToInt(_temp_vector3.x) - 1;
	}
	public int GetLeftColumn(BAG_Grocery grocery)
	{
		return GetLeftColumn(grocery.GetColliderBounds());
	}
	public int GetLeftColumn(Bounds bounds)
	{
		_temp_vector3 = _transform.InverseTransformPoint(bounds.min);
		// The nearest whole coordinate of the left edge.
		return Mathf.RoundToInt(_temp_vector3.x);
	}
	
	//Snaps grocery to grid in the parameters specified
	//This method does not perform collision checking
	public void SnapGroceryToGrid(BAG_Grocery grocery, bool horizontal, bool vertical)
	{
		Bounds bounds = grocery.GetColliderBounds();

		//Convert from world position to local position
		Vector3 localStart = _transform.InverseTransformPoint(bounds.min);

		//Perform grid snapping on local position
		if (horizontal) 
			localStart.x = Mathf.Clamp(Mathf.RoundToInt(localStart.x), 0, gridX);
		// The upper clamps equal the grid size, so the lower-left corner can land exactly on the
		// right edge or ceiling.
		if(vertical)
			localStart.y = Mathf.Clamp(Mathf.RoundToInt(localStart.y), 0, gridY + cellsAboveBag);

		//Keep the z local position 0 so the transform doesn't move too far away from the bag
		localStart.z = 0;

		Vector3 worldStart = _transform.TransformPoint(localStart);

		//Assign world position
		grocery._transform.position = worldStart + grocery.lowerLeftToTransform;
	}

	/// <summary>
	/// Rounds any point to whole local coordinates, with no clamping and no change to z.
	/// </summary>
	public Vector3 SnapPositionToGrid(Vector3 position, bool horizontal, bool vertical)
	{
		//Convert from world position to local position
		Vector3 localPosition = _transform.InverseTransformPoint(position);

		//Perform grid snapping on local position
		if (horizontal)
			localPosition.x = Mathf.RoundToInt(localPosition.x);
		if(vertical)
			localPosition.y = Mathf.RoundToInt(localPosition.y);

		//Convert local position back to world position
		Vector3 snappedPosition = _transform.TransformPoint(localPosition);
		return snappedPosition;
	}

	//Tests to see if all the cells in the bag below the specified grocery are free
	public bool CanDropDown(BAG_Grocery grocery)
	{
		bool canDrop = true;
		bool groceryFound = false;
		for(int y = 0; y < gridY + cellsAboveBag; y++)
		{
			for(int x = 0; x < gridX; x++)
			{
				if(grid[x, y] == grocery)
				{
					groceryFound = true;
					// A cell on row 0 rests on the bag floor, which blocks dropping.
					if(y - 1 >= 0)
					{
						if(grid[x, y - 1] == grocery)
						{
							continue;
						}
						else if(grid[x, y - 1] != null)
						{
							// Because grid includes reservations, a cell reserved by another
							// grocery also blocks the drop.
							canDrop = false;
						}
					}
					else
					{
						canDrop = false;
					}
				}
			}
		}
		// A grocery that has no cells in the grid cannot drop.
		if(!groceryFound)
		{
			canDrop = false;
		}
		return canDrop;
	}
	/// <summary>
	/// Claims the empty cell under each bottom cell of the grocery. The claim takes effect in grid
	/// on the next Flush and stays until ClearReservedDropSpace.
	/// </summary>
	public void ReserveDropSpace(BAG_Grocery grocery)
	{
		for(int y = 0; y < gridY + cellsAboveBag; y++)
		{
			for(int x = 0; x < gridX; x++)
			{
				if(grid[x, y] == grocery && y - 1 >= 0)
				{
					if(grid[x, y - 1] == grocery)
					{
						continue;
					}
					else if(grid[x, y - 1] == null)
					{
						reservedGrid[x, y - 1] = grocery;
					}
				}
			}
		}
	}
	/// <summary>
	/// Releases every cell reserved by this grocery, wherever it is.
	/// </summary>
	public void ClearReservedDropSpace(BAG_Grocery grocery)
	{
		for(int y = 0; y < gridY + cellsAboveBag; y++)
		{
			for(int x = 0; x < gridX; x++)
			{
				if(reservedGrid[x, y] == grocery)
				{
					reservedGrid[x, y] = null;
				}
			}
		}
	}
	/// <summary>
	/// Builds a map from each grocery in the bag to its orthogonal neighbours, leaving out the
	/// dragged grocery. The map then goes to the grouping manager and to each grouping goal.
	/// </summary>
	public void CheckGroupings()
	{
		Dictionary<BAG_Grocery, List<BAG_Grocery>> groceryGraph = new Dictionary<BAG_Grocery, List<BAG_Grocery>>();
		List<GroceryData> groceries = bag.bagData.groceries;
		
		for(int i = 0; i < groceries.Count; i++)
		{
			List<BAG_Grocery> neighbors = new List<BAG_Grocery>();
			GetNeighbors(groceries[i].owner, ref neighbors, false);
			// Dictionary.Add throws if the same owner appears twice in the grocery list.
			groceryGraph.Add(groceries[i].owner, neighbors);
		}
		Managers.Grouping.CheckGroupings(groceryGraph);
		
		foreach(BAG_Goal goal in Managers.Game.currentShift.goals)
		{
			// An exact type match, so subclasses of BAG_GoalGroupGroceries are not checked here.
			if(goal.GetType() == typeof(BAG_GoalGroupGroceries))
			{
				Managers.Grouping.CheckGroupingGoal(groceryGraph, (BAG_GoalGroupGroceries)goal);
			}
		}
	}
	/// <summary>
	/// Debug aid that draws a cyan line between the collider centres of each neighbour pair.
	/// </summary>
	public void DrawGroceryGraph(Dictionary<BAG_Grocery, List<BAG_Grocery>> groceryGraph)
	{
		foreach(KeyValuePair<BAG_Grocery, List<BAG_Grocery>> kvp in groceryGraph)
		{
			foreach(BAG_Grocery neigbhor in kvp.Value)
			{
				Debug.DrawLine(kvp.Key.GetColliderBounds().center, neigbhor.GetColliderBounds().center, Color.cyan);
			}
		}
	}
	/// <summary>
	/// All four directions add to one list, and duplicates are skipped.
	/// </summary>
	public void GetNeighbors(BAG_Grocery grocery, ref List<BAG_Grocery> neighbors, bool includeDragged)
	{
		GetNeighbors(grocery, Direction.ABOVE, ref neighbors, includeDragged);
		GetNeighbors(grocery, Direction.RIGHT, ref neighbors, includeDragged);
		GetNeighbors(grocery, Direction.BELOW, ref neighbors, includeDragged);
		GetNeighbors(grocery, Direction.LEFT, ref neighbors, includeDragged);
	}
	/// <summary>
	/// Scans only rows below gridY, so groceries in the overflow rows never count as neighbours.
	/// </summary>
	public void GetNeighbors(BAG_Grocery grocery, Direction direction, ref List<BAG_Grocery> neighbors, bool includeDragged)
	{
		BAG_Grocery neighbor = null;
		for(int x = 0; x < gridX; x++)
		{
			for(int y = 0; y < gridY; y++)
			{
				if(grid[x, y] != grocery)
				{
					continue;
				}
				switch(direction)
				{
				case Direction.RIGHT:
					if(x + 1 < gridX)
					{
						neighbor = grid[x + 1, y];
					}
					break;
				case Direction.LEFT:
					if(x - 1 >= 0)
					{
						neighbor = grid[x - 1, y];
					}
					break;
				case Direction.ABOVE:
					if(y + 1 < gridY)
					{
						neighbor = grid[x, y + 1];
					}
					break;
				case Direction.BELOW:
					if(y - 1 >= 0)
					{
						neighbor = grid[x, y - 1];
					}
					break;
				}
				if(neighbor != null && neighbor != grocery && !neighbors.Contains(neighbor))
				{
					if(includeDragged)
					{
						neighbors.Add(neighbor);
					}
					else
					{
						// When dragged groceries are excluded, a grocery that is still mid-drag
						// does not form groups.
						if(Managers.GroceryDrag.draggedGrocery == null || Managers.GroceryDrag.draggedGrocery != neighbor)
						{
							neighbors.Add(neighbor);
						}
					}
				}
			}
		}
	}

}
