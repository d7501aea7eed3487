/*
 * Keeps a bag's grocery records in step with grocery-added and grocery-broken events, then runs
 * the bag check as a coroutine sequence: check groupings, a timed physics phase, a fullness score,
 * and a launch if the shift has not failed. BagData is the shared record sent with each bag event.
 * Awake initialises it before OnEnable subscribes, so the list exists when the first event
 * arrives. DoBagCheck yields to DoBagPhysics and then DoBagFinish. DoBagFinish may replace the
 * shift's current bag before this one destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class BagData
{
    [HideInInspector] public BAG_Bag owner;
    /// <summary>
    /// Both times come from Time.timeSinceLevelLoad: the start is set in Init and the end when a
    /// non-empty bag check begins.
    /// </summary>
    [HideInInspector] public float bagStartTime;
    [HideInInspector] public float bagEndTime;
    /// <summary>
    /// Filled in only after the physics phase, just before EventBagCheckFinished fires, so
    /// listeners of the earlier start event see the old value.
    /// </summary>
    [HideInInspector] public float fullnessPercent;
    [HideInInspector] public List<GroceryData> groceries;
    
    /// <summary>
    /// On the same 0–100 scale that GetFullnessPercentage returns.
    /// </summary>
    public float minimumFullnessPercent = 40; // The threshold for the total area of groceries to lose.

    /// <summary>
    /// Creates a new list, so calling Init again drops every grocery record already held.
    /// </summary>
    public void Init(BAG_Bag dataOwner)
    {
        owner = dataOwner;
        groceries = new List<GroceryData>();
        bagStartTime = Time.timeSinceLevelLoad;
    }   

    // Note: Does not take into account actual geometry
    public float GetFullnessPercentage(int gridX, int gridY)
    {
        // Sums each grocery's shape size and divides by the grid's cell count. For example, sizes
        // 4, 6 and 2 on a 6 by 4 grid give 12/24*100 = 50. The sum can exceed the cell count,
        // giving more than 100.
        int counter = 0;

        for (int i = 0; i < groceries.Count; i++)
        {
            counter += groceries[i].GetShapeSize();
        }

        // This is float division, so a zero-sized grid yields Infinity, or NaN when there are no
        // groceries.
        float percentage = (((float)counter)/(float)(gridX*gridY))*100;

        return percentage;
    }
}

public class BAG_Bag : MonoBehaviour 
{
	// Exported in Unity
	public BagData bagData;
    public Sprite flameSprite;

    public GameObject rocketVFX;
    public GameObject baggingDevicePrefab;
    public GameObject baggingTutorialPrefab;

    UIPanel baggingDevicePanel;
    UIPanel baggingTutorialPanel;
    
    /// <summary>
    /// Seconds the physics phase runs before the panels are dismissed and the background is
    /// restored.
    /// </summary>
    float timeToApplyPhysics = 5.0f;
	
	public BAG_Grid grid;

    /// <summary>
    /// Set true when a non-empty bag check begins.
    /// </summary>
    [HideInInspector] public bool beingBagged = false; // Are we currently doing the physics?

    BAG_GroceryGyro groceryGyro; // For anti-gravity

    /// <summary>
    /// -1 means no bagging sound has started; OnGamePaused ignores pause events until PlaySound
    /// sets it.
    /// </summary>
    int baggingSoundInstance = -1;
	
	void Awake()
	{
		bagData.Init(this);
	}

    void Start()
    {
        // Setup Bagging Device
        GameObject baggingDeviceGO = Instantiate(baggingDevicePrefab) as GameObject;
        // The device panel starts inactive with zero scale; DoBagPhysics activates it and calls
        // BringIn.
        baggingDevicePanel = baggingDeviceGO.GetComponent<UIPanel>();
        baggingDeviceGO.SetActiveRecursively(false);

        baggingDevicePanel.transform.localScale = Vector3.zero;
        baggingDevicePanel.transform.parent = transform;
        baggingDevicePanel.transform.localPosition = (new Vector3(0, 7.6f, 0));

        // Setup Bagging Tutorial
        bool isInBaggingTutorial = (Managers.Game.currentShift != null) && Managers.Game.currentShift.showBaggingTutorial;
        if (isInBaggingTutorial)
        {
            GameObject baggingTutorialGO = Instantiate(baggingTutorialPrefab) as GameObject;
            baggingTutorialPanel = baggingTutorialGO.GetComponent<UIPanel>();
            baggingTutorialGO.SetActiveRecursively(false);
            baggingTutorialPanel.transform.parent = transform;
            baggingTutorialPanel.transform.localPosition = (new Vector3(0, 6.5f, 2.5f));
        }

        // Stays hidden until the launch in DoBagFinish.
        flameSprite.Hide(true);
    }
	
	// Managing the shared grocery list (ex. when a grocery has been added).
	void OnEnable()
	{
        // Pairing these with the removals in OnDisable stops a disabled or destroyed bag from
        // receiving shared events.
        Managers.Events.AddListener(OnGroceryAdded, EventKind.EventGroceryAdded);
        Managers.Events.AddListener(OnGroceryBroken, EventKind.EventGroceryBroken);
        Managers.Events.AddListener(OnGamePaused, EventKind.EventGamePaused);
	}
	
	// Managing the shared grocery list (ex. when a grocery has been removed).
	void OnDisable()
	{
        Managers.Events.RemoveListener(OnGroceryAdded, EventKind.EventGroceryAdded);
        Managers.Events.RemoveListener(OnGroceryBroken, EventKind.EventGroceryBroken);
        Managers.Events.RemoveListener(OnGamePaused, EventKind.EventGamePaused);
	}

    public void OnGroceryAdded(EventBase evtBase)
    {
        // The cast expects the event system to deliver only EventGroceryAdded objects for this
        // kind.
        EventGroceryAdded evt = (EventGroceryAdded)evtBase;
        AddGrocery(evt.groceryData.owner);
    }

    public void OnGroceryBroken(EventBase evtBase)
    {
        EventGroceryBroken evt = (EventGroceryBroken)evtBase;
        RemoveGrocery(evt.groceryData.owner);
    }

    public void OnGamePaused(EventBase evtBase)
    {
        // userInfo carries a bool: true pauses the bagging sound and false resumes it.
        bool isGameFullyPaused = (bool)evtBase.userInfo;

        if (baggingSoundInstance != -1)
        {
            if (isGameFullyPaused)
            {
                Managers.Audio.PauseSound(baggingSoundInstance);
            }
            else
            {
                Managers.Audio.ResumeSound(baggingSoundInstance);
            }
        }
    }
	
	// Add a grocery to the list of groceries and assign data, and also make sure it's associated with a grid.
	public void AddGrocery(BAG_Grocery groceryToAdd)
	{
		bagData.groceries.Add(groceryToAdd.groceryData);
		// Reparenting under the grid comes before GridHasChanged, so the grid sees the new child
		// when it updates.
		groceryToAdd.transform.parent = grid.transform;
		grid.GridHasChanged();
	}
	
	// Remove a grocery from the bag.
	public void RemoveGrocery(BAG_Grocery groceryToRemove)
	{
		// If the record is not in the list, nothing is removed, but the grocery is still
		// unparented and the grid is still notified.
		bagData.groceries.Remove(groceryToRemove.groceryData);
		groceryToRemove.transform.parent = null;
		grid.GridHasChanged();	
	}
	
	public void ApplyPhysics()
	{
        // Create Gyro
        if (groceryGyro == null)
        {
            // The gyro component is added only once and reused on later calls.
            groceryGyro = gameObject.AddComponent<BAG_GroceryGyro>();
        }

        // The gyro is given the bag's live list, not a copy made here.
        groceryGyro.SetAffectedGroceries(bagData.groceries);

        // Enable Groceries Physics
        for (int i = 0; i < bagData.groceries.Count; i++)
        {
            GroceryData data = bagData.groceries[i];

            // Records whose owner has been cleared are skipped.
            if (data.owner != null)
            {
                data.owner.SetPhysics(true);

                // Cycle through children, to set the appropriate colliders to false/true
                foreach (Transform child in data.owner.transform)
                {
                    // Only direct children are checked: dynamic colliders are switched on and
                    // placement colliders off.
                    if (child.tag == "Collision_Dynamic")
                    {
                        child.gameObject.SetActiveRecursively(true);
                    }

                    if (child.tag == "Collision_Placement")
                    {
                        child.gameObject.SetActiveRecursively(false);
                    }
                }
            }
        }
	}
	
	public IEnumerator DoBagCheck()
	{
		// An empty bag skips straight to the half-second wait and EventBagFinished.
		if (bagData.groceries.Count > 0)
		{
            beingBagged = true;
            bagData.bagEndTime = Time.timeSinceLevelLoad;

            // Music is lowered to 0.2 while the bagging sound plays and restored to full once
            // physics ends.
            Managers.Audio.SetMusicVolume(0.2f);
            baggingSoundInstance = Managers.Audio.PlaySound((AudioClip)ResourceManager.gameplayBundle.RetrieveAsset("BAG_SFX_Event_BaggingMode_03"));

			// Groupings are checked before EventBagCheckStarted fires and before physics moves any
			// grocery.
			grid.CheckGroupings();
			Managers.Events.FireEvent(new EventBase(EventKind.EventBagCheckStarted, bagData));

			// Waits for the whole physics phase, at least timeToApplyPhysics seconds.
			yield return StartCoroutine(DoBagPhysics());

            Managers.Audio.SetMusicVolume(1f);

            bagData.fullnessPercent = bagData.GetFullnessPercentage(grid.gridX, grid.gridY);
            Managers.Events.FireEvent(new EventBase(EventKind.EventBagCheckFinished, bagData));

            // On a failed shift the launch is skipped, so the groceries and the bag stay in place.
            if (!Managers.Game.currentShift.IsShiftFailed())
            {
				yield return StartCoroutine(DoBagFinish());
			}
		}

        yield return new WaitForSeconds(0.5f);
        Managers.Events.FireEvent(new EventBase(EventKind.EventBagFinished, bagData));
	}

    IEnumerator DoBagPhysics()
    {
        // Both panels are prepared inactive in Start, so they must be activated before BringIn.
        baggingDevicePanel.gameObject.SetActiveRecursively(true);
        baggingDevicePanel.BringIn();

        if (Managers.Game.currentShift.showBaggingTutorial)
        {
            baggingTutorialPanel.gameObject.SetActiveRecursively(true);
            baggingTutorialPanel.BringIn();
        }

        // Background Animate
        SmoothCrash.Do(
            Managers.Game.currentShift.backgroundGO, 
            new Vector3(0.3f, 0.5f, 0.0f), 
            new Vector3(2f, 1f, 0.0f), 
            4.0f, 
            0.2f).UpdateWhenPaused = false;

        AnimateRotation backgroundRotate = AnimateRotation.Do(
            Managers.Game.currentShift.backgroundGO, 
            EZAnimation.ANIM_MODE.FromTo, 
            new Vector3(0f, 0f, -0.6f), 
            new Vector3(0f, 0f, 0.6f), 
            EZAnimation.sinusInOut, 
            -0.6f);

        backgroundRotate.UpdateWhenPaused = false;

        foreach ( Transform child in Managers.Game.currentShift.backgroundGO.transform )
        {
            SpriteRoot backgroundSprite = child.GetComponent<SpriteRoot>();
            if (backgroundSprite != null)
            {
                // By mode shifts each direct child sprite's RGB down by 0.5 and leaves alpha
                // alone; the matching +0.5 fade after the wait brings it back.
                FadeSprite.Do(
                    backgroundSprite, 
                    EZAnimation.ANIM_MODE.By, 
                    new Color(-0.5f, -0.5f, -0.5f, 0f), 
                    EZAnimation.linear, 
                    0.2f).UpdateWhenPaused = false;
            }
        }

        ApplyPhysics();

        yield return new WaitForSeconds(timeToApplyPhysics);

        baggingDevicePanel.Dismiss();
        if (Managers.Game.currentShift.showBaggingTutorial)
        {
            baggingTutorialPanel.Dismiss();
        }

        // The looping rotation is ended first, then the background turns back to zero over 0.5
        // seconds.
        backgroundRotate.End();
        AnimateRotation.Do(
            Managers.Game.currentShift.backgroundGO,
            EZAnimation.ANIM_MODE.To,
            Vector3.zero,
            EZAnimation.linear,
            0.5f);

        foreach ( Transform child in Managers.Game.currentShift.backgroundGO.transform )
        {
            SpriteRoot backgroundSprite = child.GetComponent<SpriteRoot>();
            if (backgroundSprite != null)
            {
                FadeSprite.Do(
                    backgroundSprite, 
                    EZAnimation.ANIM_MODE.By, 
                    new Color(0.5f, 0.5f, 0.5f, 0f), 
                    EZAnimation.linear, 
                    0.2f);
            }
        }
    }

    IEnumerator DoBagFinish()
    {
        // The completion voice line plays only when the shift has reached its end without failing.
        if (Managers.Game.currentShift.ReachedShiftEnd() && !Managers.Game.currentShift.IsShiftFailed())
        {
            Managers.Audio.PlaySound((AudioClip)ResourceManager.gameplayBundle.RetrieveAsset("BAG_SFX_Event_Shift_Complete_Vox_01"));
        }

        // The launching bag takes no more groceries; those added from here on go to the next bag.
        Managers.Events.RemoveListener(OnGroceryAdded, EventKind.EventGroceryAdded);

        // Move groceries to this bag
        for (int i = 0; i < bagData.groceries.Count; i++)
        {
            GroceryData groceryData = bagData.groceries[i];
            // Groceries are parented to the bag so they rise with it. Removing each rigidbody and
            // disabling fragility keeps them from falling or breaking on the way up.
            groceryData.owner._transform.parent = transform;

            groceryData.owner.fragility.fragilityEnabled = false; // Ensure they can't break during this.
            Destroy(groceryData.owner.rigidbody);

            if (groceryData.owner.groceryAnim != null)
            {
                groceryData.owner.groceryAnim.StopAllFaceAnim();
                groceryData.owner.groceryAnim.PlayFaceAnim(ReactionType.LookDown);
            }
        }

        // The bag rises 50 units while shaking.
        AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.By, Vector3.up * 50, EZAnimation.expIn);
        ShakeRotation.Do(gameObject, Vector3.one, 4.0f);

        flameSprite.Hide(false);
        FadeSprite.Do(flameSprite, EZAnimation.ANIM_MODE.FromTo, Color.clear, Color.white, EZAnimation.linear, 0.2f);
        // Sparkles spawn at the first child Sprite and are parented to the bag so they follow it.
        Vector3 sparkleSpawn = GetComponentInChildren<Sprite>().transform.position;

        GameObject sparkles = Instantiate(rocketVFX, sparkleSpawn, Quaternion.identity) as GameObject;
        sparkles.transform.parent = transform;

        // Generate new bag(s) if necessary
        if (Managers.Game.currentShift.ShouldSpawnNewBag())
        {
            // NewBag replaces currentShift.bag. The new bag slides in from 2 units forward and
            // fades from 0.2 alpha over 1.5 seconds.
            Managers.Game.currentShift.NewBag();

            Vector3 endPos = Managers.Game.currentShift.bag.transform.position;
            Vector3 startPos = endPos + (Vector3.forward * 2);

            AnimatePosition.Do(Managers.Game.currentShift.bag.gameObject, EZAnimation.ANIM_MODE.FromTo, startPos, endPos, EZAnimation.linear);
            FadeSprite.Do(
                Managers.Game.currentShift.bag.GetComponentInChildren<Sprite>(), 
                EZAnimation.ANIM_MODE.FromTo, 
                new Color(1f, 1f, 1f, 0.2f), 
                Color.white, 
                EZAnimation.linear, 
                1.5f);
        }
        else
        {
            // A null bag on the shift means no further bag follows this one.
            Managers.Game.currentShift.bag = null;
        }

        // Gives the launch animation two seconds before anything is destroyed.
        yield return new WaitForSeconds(2.0f);

        // Destroy the Groceries
        foreach (GroceryData groceryData in bagData.groceries)
        {
            // This destroys only the BAG_Grocery component; the grocery GameObjects are children
            // of this bag and go when the bag's GameObject is destroyed below.
            Destroy(groceryData.owner);
            groceryData.owner = null;
        }

        // Destroy Bag
        Destroy(gameObject);
    }
}
