/*
 * Withholds the medal once too many bagged groceries, across every bag of every customer in the
 * current shift, face any orientation other than UP. The count is rebuilt on each call, so no
 * state is kept between calls.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("BagIt_Goals/Groceries Upright")]
public class BAG_GoalGroceriesUpright : BAG_Goal
{
	public GroceryType groceryToHaveUpright = GroceryType.NONE; // grocery that must be upright
	public int maxNotUprightGroceries = 0;						// maximum number of groceries not upright before medal is not awarded
	
	
	//---------------------------------
	// goal interface methods
	
	public override bool MedalConditionsMet()
	{
		int numbNotUpright = 0;
		
		BAG_Customer[] allCustomers = Managers.Game.currentShift.customers;
		foreach(BAG_Customer customer in allCustomers)
		{
			List<BagData> bags = customer.customerData.bags;
			foreach(BagData bag in bags)
			{
				List<GroceryData> groceries = bag.groceries;
				foreach(GroceryData grocery in groceries)
				{
					// NONE counts every grocery whatever its type; otherwise only the chosen type
					// counts.
					if (groceryToHaveUpright == GroceryType.NONE)
					{
						if (grocery.orientation != Orientation.UP)
						{
							numbNotUpright++; 
						}
					}
					else
					{
						if ((grocery.groceryType == groceryToHaveUpright) && (grocery.orientation != Orientation.UP))
						{
							numbNotUpright++;
						}
					}
				}
			}
		}
		
		// With maxNotUprightGroceries at 0, a single tipped grocery fails the medal.
		if (numbNotUpright > maxNotUprightGroceries)
		{
			return false;
		}
		
		return true;
	}
	
	public override GameObject GetMedalIcon()
	{
		return Settings.Gui.uprightMedalPrefab;
	}
}
