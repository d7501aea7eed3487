using System;
using UnityEngine;

//each grocery will have a specific instance of grocery data
[Serializable]
public class GroceryData
{
	// THIS refers to the owning Grocery Script, 
	//   not to be confused with GroceryData
	[HideInInspector]
	public BAG_Grocery owner = null;
	
	//used by contains, state tracking, decrement strength
	public GroceryType groceryType = GroceryType.BAGUETTE;
	
	//the base score for this object, before multipliers
	public int scoreValue = 10;
	public float baseWeight = 4.0f;
	public float maxWeight = 6.0f;
	
	//Variables used to calculate physics.
	public float baseVelocity = 4.0f;
	public float gridDistToMaxVelocity = 6.0f;

	// these are set by Init.  They store the value of the max Velocity and the 
	// max Velocity Squared
	[HideInInspector]
	public float maxVelocity;
	[HideInInspector]
	public float sqMaxVel;
	[HideInInspector]
	public string groceryName
	{
		get{
			return LanguageManager.String_GetValue("Grocery.Name."+(int)groceryType);
		}
	}
	
	//enum Orientation defined elsewhere
	public Orientation orientation;
	
	//is the grocery broken
	public bool isBroken = false;
	
	//grocery shape as read from the collision struct
	private int[,] shape;
	
	public void Init(BAG_Grocery groceryOwner)
	{
		this.owner = groceryOwner;
		// Speed reached after falling gridDistToMaxVelocity from baseVelocity, v = sqrt(2*g*d +
		// v0^2); with g = 9.81, d = 6 and v0 = 4 this is sqrt(133.72), about 11.56.
		maxVelocity = Mathf.Sqrt(2.0f*Mathf.Abs(Physics.gravity.y)*gridDistToMaxVelocity + baseVelocity*baseVelocity);
		// Cached so speed checks can compare squared magnitudes without a square root.
		sqMaxVel = maxVelocity*maxVelocity;
	}

	
	public void OutputShape()
	{
		Util.Log(owner.name + " at " + orientation);
		string str = string.Empty;
		for(int y=0;y<GetShapeHeight();y++){
			for(int x=0;x<GetShapeWidth();x++){
				str+= GetShapeValue(x,y,orientation);
			}
			str+="\n";
		}
		Util.Log(str);
	}

	// Returns the current shape width/height based on orientation
	public int GetShapeWidth() {
		return GetShapeWidth(orientation);
	}
	
	/// <summary>
	/// Dimension 0 of shape is the width only when the grocery is UP or DOWN; LEFT and RIGHT swap
	/// the axes, so a 3x2 item reports width 2 there.
	/// </summary>
	public int GetShapeWidth(Orientation orient) {
		if(orient == Orientation.UP || orient == Orientation.DOWN) {
			return shape.GetLength(0);
		}
		else {
			return shape.GetLength(1);
		}
	}
	
	public int GetShapeHeight() {
		return GetShapeHeight(orientation);
	}
	
	public int GetShapeHeight(Orientation orient) {
		if(orient == Orientation.UP || orient == Orientation.DOWN) {
			return shape.GetLength(1);
		}
		else {
			return shape.GetLength(0);
		}
	}
	
	//given an x,y position this returns the shape array value at that position.
	//x,y are normalized to orientation.
	public int GetShapeValue(int x, int y) {
		return GetShapeValue(x, y, orientation);
	}
	
	/// <summary>
	/// Maps orientation-relative x,y to raw shape indices; out-of-range input is clamped to the
	/// nearest edge cell rather than throwing.
	/// </summary>
	public int GetShapeValue(int x, int y, Orientation orient) {
		int absX = x;
		int absY = y;
		
		//convert to the true shape coordinates from the normalized coordinates.
		switch(orient) {
		case Orientation.UP:
			break;
		case Orientation.DOWN:
			absX = shape.GetLength(0)-1-x;
			absY = shape.GetLength(1)-1-y;
			break;
		case Orientation.RIGHT:
			absX = shape.GetLength(0)-1-y;
			absY = shape.GetLength(1)-1-x;
			// RIGHT ends up with absX from y and absY equal to x, since the second flip cancels
			// the first.
			absY = shape.GetLength(1)-1-absY;
			break;
		case Orientation.LEFT:
			absX = shape.GetLength(0)-1-y;
			absY = shape.GetLength(1)-1-x;
			
			// LEFT ends up with absX equal to y and absY flipped from x.
			absX = shape.GetLength(0) - 1 - absX;
			break;
		default:
			break;
		}
		
		// Clamping means any coordinate past the edge reads the border cell, so callers get no
		// bounds error.
		absX = Mathf.Clamp(absX, 0, shape.GetLength(0)-1);
		absY = Mathf.Clamp(absY, 0, shape.GetLength(1)-1);
		
		return shape[absX, absY];
	}
	
	/// <summary>
	/// Always uses the current orientation, so the shape must be built while orientation matches
	/// the one used when the array was sized.
	/// </summary>
	public void SetShapeValue(int x, int y, int val)
	{
		int absX = x;
		int absY = y;
		
		//convert to the true shape coordinates from the normalized coordinates.
		switch(orientation) {
		case Orientation.UP:
			break;
		case Orientation.DOWN:
			absX = shape.GetLength(0)-1-x;
			absY = shape.GetLength(1)-1-y;
			break;
		case Orientation.RIGHT:
			absX = shape.GetLength(0)-1-y;
			absY = shape.GetLength(1)-1-x;
			absY = shape.GetLength(1)-1-absY;
			break;
		case Orientation.LEFT:
			absX = shape.GetLength(0)-1-y;
			absY = shape.GetLength(1)-1-x;
			
			absX = shape.GetLength(0) - 1 - absX;
			break;
		default:
			break;
		}
		
		// Only the upper bounds are checked; writes past the far edge are dropped silently.
		if(absX < shape.GetLength(0) && absY < shape.GetLength(1)) {
			shape[absX, absY] = val;
		}
	}

	// Returns the number of grid spaces that this grocery occupies
	public int GetShapeSize() {
		int size = 0;
		
		for(int y=0;y<shape.GetLength(0);y++) {
			for(int x=0;x<shape.GetLength(1);x++) {
				if(shape[y,x] == 1) {
					size++;
				}
			}
		}
		
		return size;
	}
	
	/// <summary>
	/// Builds the footprint grid from the placement box colliders, one cell per world unit,
	/// relative to the combined collider bounds.
	/// </summary>
	public void CalculateGroceryShape()
	{
		//Figure out the dimensions of the array. Dimensions are denoted 
		//  based on orientation donw/up or left/right
		Bounds bounds = owner.GetColliderBounds();
		// Sizes are rounded to whole cells, so bounds of 2.9 by 1.1 give a 3 by 1 array.
		Vector2 size = (Vector2)(bounds.max - bounds.min);
		int width = Mathf.RoundToInt(size.x);
		int height = Mathf.RoundToInt(size.y);
		
		//Create a 2D array based on orientation
		if(orientation == Orientation.UP || orientation == Orientation.DOWN) {
			//UDUD Orientation, array from left to right top to bottom
			shape = new int[width, height];
		}
		else {
			//Left/Right Orientation, array from bottom to top left to right
			shape = new int[height,width]; //remember, opposite of standard array definition
		}
		
		for(int i=0;i<owner.placementColliders.Length;i++) {
			BoxCollider bc = owner.placementColliders[i] as BoxCollider;
			if(bc == null) {
				Debug.LogError("Using a non-box collider " + owner.placementColliders[i].name + 
				               " for placement.  Please fix this!");
				// Non-box colliders are skipped and leave their cells at 0.
				continue;
			}
			
			Vector2 bcMin = bc.bounds.min - bounds.min;
			Vector2 bcMax = bc.bounds.max - bounds.min;
			
			// Box extents are rounded and the upper bound is exclusive, so a box from 0 to 2 fills
			// cells 0 and 1.
			for(int x = Mathf.RoundToInt(bcMin.x); x < Mathf.RoundToInt(bcMax.x); x++) { 
				for(int y = Mathf.RoundToInt(bcMin.y); y < Mathf.RoundToInt(bcMax.y); y++) {
					SetShapeValue(x, y, 1);
				}
			}
		}
	}
}
