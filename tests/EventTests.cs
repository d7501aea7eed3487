using System.Collections.Generic;
using Xunit;

public class EventTests : PlayerTest
{
	[Fact]
	public void ListenersHearTheirKindOnlyAndNotAfterRemoval()
	{
		StartManagers();
		List<string> heard = new List<string>();
		OnEventDelegate onAdded = e => heard.Add("added " + ((EventGroceryAdded)e).groceryData.groceryType);
		OnEventDelegate onBroken = e => heard.Add("broken " + ((EventGroceryBroken)e).groceryData.groceryType);
		Managers.Events.AddListener(onAdded, EventKind.EventGroceryAdded);
		Managers.Events.AddListener(onBroken, EventKind.EventGroceryBroken);

		Managers.Events.FireEvent(new EventGroceryBroken(new GroceryData { groceryType = GroceryType.EGGS }));
		Managers.Events.FireEvent(new EventGroceryFellOffConveyor(new GroceryData { groceryType = GroceryType.MILK }));
		Managers.Events.RemoveListener(onBroken, EventKind.EventGroceryBroken);
		Managers.Events.RemoveListener(onBroken, EventKind.EventGroceryBroken);
		Managers.Events.FireEvent(new EventGroceryBroken(new GroceryData { groceryType = GroceryType.EGGS }));
		Managers.Events.FireEvent(new EventGroceryAdded(new GroceryData { groceryType = GroceryType.MILK }));

		Assert.Equal(new[] { "broken EGGS", "added MILK" }, heard);
	}
}
