using System.Collections.Generic;
using Xunit;

public class EventTests : PlayerTest
{
	[Fact]
	public void ListenersHearTheirKindOnlyAndNotAfterRemoval()
	{
		EventManager events = new EventManager();
		List<string> heard = new List<string>();
		OnEventDelegate onAdded = e => heard.Add("added " + e.userInfo);
		OnEventDelegate onPaused = e => heard.Add("paused " + e.userInfo);
		events.AddListener(onAdded, EventKind.EventGroceryAdded);
		events.AddListener(onPaused, EventKind.EventGamePaused);

		events.FireEvent(new EventBase(EventKind.EventGamePaused, true));
		events.FireEvent(new EventBase(EventKind.EventBagFinished, 1));
		events.RemoveListener(onPaused, EventKind.EventGamePaused);
		events.RemoveListener(onPaused, EventKind.EventGamePaused);
		events.FireEvent(new EventBase(EventKind.EventGamePaused, false));
		events.FireEvent(new EventBase(EventKind.EventGroceryAdded, 2));

		Assert.Equal(new[] { "paused True", "added 2" }, heard);
	}
}
