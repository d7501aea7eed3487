/*
 * Fires grocery events through Managers.Events and records what listeners hear. Each listener must
 * hear only its own kind and must stop hearing after removal, even when removed twice. A listener
 * may also remove itself during a fire, including the only one of its kind.
 */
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
		// No listener is added for falling off the belt, so this event is heard by none.
		Managers.Events.FireEvent(new EventGroceryFellOffConveyor(new GroceryData { groceryType = GroceryType.MILK }));
		Managers.Events.RemoveListener(onBroken, EventKind.EventGroceryBroken);
		// Removing the same listener a second time is allowed and changes nothing.
		Managers.Events.RemoveListener(onBroken, EventKind.EventGroceryBroken);
		Managers.Events.FireEvent(new EventGroceryBroken(new GroceryData { groceryType = GroceryType.EGGS }));
		Managers.Events.FireEvent(new EventGroceryAdded(new GroceryData { groceryType = GroceryType.MILK }));

		Assert.Equal(new[] { "broken EGGS", "added MILK" }, heard);
	}

	[Fact]
	public void AListenerMayRemoveItselfWhileItsEventIsFired()
	{
		StartManagers();
		List<string> heard = new List<string>();
		OnEventDelegate once = null;
		once = e => { heard.Add("once"); Managers.Events.RemoveListener(once, EventKind.EventGroceryBroken); };
		Managers.Events.AddListener(once, EventKind.EventGroceryBroken);
		Managers.Events.AddListener(e => heard.Add("always"), EventKind.EventGroceryBroken);

		Managers.Events.FireEvent(new EventGroceryBroken(new GroceryData { groceryType = GroceryType.EGGS }));
		Managers.Events.FireEvent(new EventGroceryBroken(new GroceryData { groceryType = GroceryType.EGGS }));
		// once hears the first fire, then removes itself; always hears both.
		Assert.Equal(new[] { "once", "always", "always" }, heard);

		// The last listener of a kind may remove itself too.
		OnEventDelegate last = null;
		last = e => { heard.Add("last"); Managers.Events.RemoveListener(last, EventKind.EventGroceryAdded); };
		Managers.Events.AddListener(last, EventKind.EventGroceryAdded);
		Managers.Events.FireEvent(new EventGroceryAdded(new GroceryData { groceryType = GroceryType.MILK }));
		// Entry 3 shows the self-removing only listener of its kind was called.
		Assert.Equal("last", heard[3]);
	}
}
