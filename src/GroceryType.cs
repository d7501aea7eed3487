// Public facing type enum to allow for Inspector based selection
public enum GroceryType
{
	/// <summary>
	/// Explicit values keep Inspector selections stable if entries are reordered.
	/// </summary>
	NONE = 0,
	
	MILK = 1, 
	CEREAL = 2, 
	BANANA_L = 3, 
	BANANA_R = 4, 
	OJ = 5, 
	CHIPS = 6,
  WATERMELON = 7,
	BAGUETTE = 8,
	EGGS = 9,
};
