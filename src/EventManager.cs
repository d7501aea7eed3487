/*
 * Dispatches events to delegates registered per event kind through a lazily created shared
 * instance. Each kind has its own list, created on the first AddListener and dropped when its last
 * listener is removed, and FireEvent calls the listeners in the order they were added.
 */
using System.Collections;

public class EventManager
{
    //singleton stuff
    private static EventManager instance;
    ~EventManager()
    {
        instance = null;
    }

    public EventManager()
    {
        if (instance != null)
        {
            Util.Log("EventManager instance is not null");
        }
        else
        {
            instance = this;
        }
    }

    public static EventManager inst
    {
        get
        {
            if (instance == null)
            {
                new EventManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// One slot per kind below TotalEvents; a null slot means the kind has no listeners.
    /// </summary>
    ArrayList[] listeners = new ArrayList[(int)EventKind.TotalEvents];

    public void AddListener(OnEventDelegate newListenerDelegate, EventKind type)
    {
        int index = (int)type;
        if (listeners[index] == null)
        {
            listeners[index] = new ArrayList();
        }
        // Duplicates are kept, so a delegate added twice is called twice per event.
        listeners[index].Add(newListenerDelegate);
    }

    public void RemoveListener(OnEventDelegate listenerDelegate, EventKind type)
    {
        int index = (int)type;
        if (listeners[index] == null)
        {
            return;
        }
        if (listeners[index].Contains(listenerDelegate))
        {
            // Removes only the first matching entry.
            listeners[index].Remove(listenerDelegate);
        }
        if (listeners[index].Count == 0)
        {
            listeners[index] = null;
        }
    }

    public void FireEvent(EventBase evt)
    {
        FireEvent(evt, evt.type);
    }

    /// <summary>
    /// Lets an event be delivered to a kind other than its own type. Listeners added while it runs
    /// are not called for this event, since the loop works on a copy.
    /// </summary>
    public void FireEvent(EventBase evt, EventKind type)
    {
        int index = (int)type;

        if (listeners[index] == null)
        {
            return;
        }
        // A copy, so a listener may remove itself or another while the event is fired.
        ArrayList current = new ArrayList(listeners[index]);
        for (int i = 0; i < current.Count; ++i)
        {
            OnEventDelegate d = current[i] as OnEventDelegate;
            d(evt);
        }
    }
}
