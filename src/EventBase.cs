/// <summary>
/// Event payloads passed to Managers.Events: EventBase carries a kind and an optional untyped
/// userInfo, and the subclasses add typed grocery data. The added and broken events also stamp
/// Time.timeSinceLevelLoad in their constructors, so the time recorded is when the event object was
/// made.
/// </summary>
public class EventBase
{
	public EventKind type;
	/// <summary>
	/// Untyped, so listeners cast it to whatever the sender passed, such as BagData.
	/// </summary>
	public object userInfo;
	
	//---------------------------------------------------------------------------
	public EventBase( EventKind type ) 
	{
		this.type = type;
	}
	
	//---------------------------------------------------------------------------
	public EventBase( EventKind type, object userInfo ) 
	{
		this.type = type;
		this.userInfo = userInfo;
	}
}

public class EventGroceryAdded : EventBase
{
	public GroceryData groceryData;
	public float timeAdded;
	
	public EventGroceryAdded( GroceryData data ) : base( EventKind.EventGroceryAdded )
	{
		groceryData = data;
		timeAdded = UnityEngine.Time.timeSinceLevelLoad;
	}
}

public class EventGroceryBroken : EventBase
{
	public GroceryData groceryData;
	public float timeBroken;
	
	public EventGroceryBroken( GroceryData data ) : base( EventKind.EventGroceryBroken )
	{
		groceryData = data;
		timeBroken = UnityEngine.Time.timeSinceLevelLoad;
	}
}

public class EventGroceryFellOffConveyor : EventBase
{
	public GroceryData groceryData;
	
	public EventGroceryFellOffConveyor( GroceryData data ) : base( EventKind.EventGroceryFellOffConveyor )
	{
		groceryData = data;
	}
}
