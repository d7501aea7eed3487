/*
 * Tracks how much load rests on a grocery and breaks it when that load, or its own landing impact,
 * reaches set thresholds. In placement, weights come from grid neighbours and fall distance; in
 * bag check, they come from contacts gathered in the collision callbacks. In Update each grocery
 * works out its own weight and pushes an even share to the groceries below it, and these pass
 * their growing total further down. LateUpdate then adds up what was received, reacts by breaking,
 * starting a stress timer or playing nervous animation and sound, and clears the per-frame
 * collections. Estimated weights from a falling or dragged grocery only drive the nervous
 * reactions, never breakage.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BAG_Fragility : MonoBehaviour {
    /// <summary>
    /// Initial capacity of the per-frame dictionaries and neighbour lists.
    /// </summary>
    private const int MAX_GROCERIES = 8;

    public bool fragilityEnabled = true;
    public GameObject brokenVFX;
    public GameObject brokenPrefab;
    public AudioClip brokenSound;
    public AudioClip impactSound;

    /// <summary>
    /// Sum of groceriesApplyingWeight, recomputed in ReactToWeight and compared with breakThreshold
    /// and stressThreshold.
    /// </summary>
    public float weightFromAbove;
    /// <summary>
    /// Own weight plus everything received this frame; this total is what gets split among the
    /// groceries below. Reset to zero in every LateUpdate.
    /// </summary>
    public float weightContribution;

    /// <summary>
    /// Own landing weight at or above this breaks the grocery; zero or less, as with the default,
    /// turns the fall check off.
    /// </summary>
    public float fallBreakThreshold = -1.0f;
    public float breakThreshold = 10.0f;
    public float stressThreshold = 8.0f;
    
    /// <summary>
    /// Timer instance created by ShowTimer; it is destroyed when bag check ends.
    /// </summary>
    private GameObject fragilityTimer;
    
	[HideInInspector]
	public BAG_Grocery grocery;
    
	/// <summary>
	/// Set by BecomeBroken; the object is destroyed at the end of LateUpdate, after that frame's
	/// cleanup, and nervous reactions are suppressed meanwhile.
	/// </summary>
	public bool shouldBeDestroyed;

    /// <summary>
    /// Keyed by the grocery pushing weight, so a second push from the same source replaces its
    /// value instead of adding to it.
    /// </summary>
    public Dictionary<BAG_Fragility, float> groceriesApplyingWeight;
    /// <summary>
    /// Estimated weights from falling or dragged groceries; these add up with +=, so several pushes
    /// from one source in a frame accumulate.
    /// </summary>
    public Dictionary<BAG_Fragility, float> potentialAppliedWeight;
    /// <summary>
    /// Base-weight shares, recorded only when the source is being dragged.
    /// </summary>
    public Dictionary<BAG_Fragility, float> potentialAppliedBaseWeight;
    /// <summary>
    /// Filled from the grid in placement and by RespondToCollision in bag check.
    /// </summary>
    public List<BAG_Grocery> groceriesBelow;
    
    /// <summary>
    /// Set by the collision callbacks; in bag check, weight is applied and reacted to only in
    /// frames that had collision reports.
    /// </summary>
    private bool ranCollisionUpdates;
    /// <summary>
    /// Largest relative collision velocity seen since the last LateUpdate.
    /// </summary>
    private Vector3 highestVelocityCollision;

    private bool shouldPlayNervousFace;
    private bool shouldPlayNervousAnim;

    private AudioClip nervousSound;
    /// <summary>
    /// -1 means no nervous sound is tracked, so the looping sound is started only once.
    /// </summary>
    private int nervousSoundInstance = -1;
    private int stressSoundInstance = -1;

    public Vector2 fragilityTimerOffset = Vector2.zero;
    public Vector2 fragilityTimerSidewaysOffset = Vector2.zero;

    /// <summary>
    /// Allocated in Awake so the collections exist as soon as the component does, before any other
    /// grocery can push weight into them.
    /// </summary>
    private void Awake() {
        groceriesApplyingWeight = new Dictionary<BAG_Fragility, float>(MAX_GROCERIES);
        potentialAppliedWeight = new Dictionary<BAG_Fragility, float>(MAX_GROCERIES);
        potentialAppliedBaseWeight = new Dictionary<BAG_Fragility, float>(MAX_GROCERIES);
        groceriesBelow = new List<BAG_Grocery>(MAX_GROCERIES);
    }

	private void Start() {

        grocery = GetComponent<BAG_Grocery>();

        // Outside gameplay nervousSound stays null, so the nervous audio branch in LateUpdate is
        // skipped.
        if(Managers.Game.gameState == GameState.GAMEPLAY) {
            nervousSound = (AudioClip)ResourceManager.gameplayBundle.RetrieveAsset("BAG_SFX_Obj_Worried_04");
        }
	}

    private void OnEnable() {
        Managers.Events.AddListener(OnBagCheckEnded, EventKind.EventBagCheckFinished);
    }

    private void OnDisable() {
        Managers.Events.RemoveListener(OnBagCheckEnded, EventKind.EventBagCheckFinished);
    }

    private void OnDestroy() {
        Managers.Audio.StopSound(nervousSoundInstance);
    }

    /// <summary>
    /// Once bag check finishes, fragility is off: BecomeBroken and the reactions stop, any shown
    /// timer is removed and a pending delayed ShowTimer is cancelled.
    /// </summary>
    private void OnBagCheckEnded(EventBase evt) {
        fragilityEnabled = false;
        if(fragilityTimer != null) {
            Destroy(fragilityTimer);
        }

        CancelInvoke("ShowTimer");
    }

	/// <summary>
	/// Push phase: every grocery sends weight down here, and LateUpdate reacts to the sums
	/// afterwards.
	/// </summary>
	private void Update() {

        if(Managers.Game.currentShift != null) {

            if(Managers.Game.currentShift.gameplayState == GameplayState.PLACEMENT) {
                Managers.Game.currentShift.grid.GetNeighbors(grocery, Direction.BELOW, ref groceriesBelow, true);

                ApplyWeightPlacement();

                // No estimate is made while this grocery is dragged with a drop back onto the
                // conveyor pending.
                if(!(Managers.GroceryDrag.draggedGrocery == grocery && Managers.GroceryDrag.dropOnConveyor)) {
                    ApplyEstimatedWeightPlacement();
                }
            }

            if(Managers.Game.currentShift.gameplayState == GameplayState.BAGCHECK) {
                // Physics weight is applied only when collisions were reported since the last
                // LateUpdate, because those reports are the only source of bag-check weight.
                if(ranCollisionUpdates) {
                    ApplyWeightPhysics();
                }
            }
        }
	}

    private void LateUpdate() {
        if(Managers.Game.currentShift != null) {

            // Both flags start false each frame and are set by ReactToEstimatedWeight and the drag
            // check below.
            shouldPlayNervousFace = false;
            shouldPlayNervousAnim = false;

            if(fragilityEnabled) {
                ReactToWeight();
                ReactToEstimatedWeight();
            }

            if(Managers.Game.currentShift.gameplayState == GameplayState.PLACEMENT) {

                // While dragging with the fall check on, this warns when dropping from the current
                // height would reach fallBreakThreshold.
                if(grocery.state == GroceryState.DRAGGED && fallBreakThreshold > 0) {

                    if(Managers.GroceryDrag.draggedGrocery == grocery && !Managers.GroceryDrag.dropOnConveyor) {
                        int fallDistance = Managers.Game.currentShift.grid.GetDistanceToGroceriesBelow(grocery);
                        float weight = CalculateWeightPlacement(fallDistance);

                        if(weight >= fallBreakThreshold) {
                            shouldPlayNervousAnim = true;
                            shouldPlayNervousFace = true;
                        }
                    }
                }

                // The last grocery fires EventFinalGrocerySettled once it has stopped falling and
                // rests on another grocery or on row 0; clearing isLastGrocery first makes the
                // event fire only once.
                if(grocery.isLastGrocery && grocery.state != GroceryState.DRAGGED) {
                    int bottomRow = Managers.Game.currentShift.grid.GetBottomRow(grocery);
                    if(!grocery.falling) {
						if(groceriesBelow.Count > 0 || bottomRow == 0) {
                            grocery.isLastGrocery = false;
                            Managers.Events.FireEvent(new EventBase(EventKind.EventFinalGrocerySettled));
                        }
                    }
                }
            }

            // The nervous body animation runs only in placement; the face may still react in other
            // states.
            if(Managers.Game.currentShift.gameplayState != GameplayState.PLACEMENT) {
                shouldPlayNervousAnim = false;
            }

            if(shouldBeDestroyed) {
                shouldPlayNervousAnim = false;
                shouldPlayNervousFace = false;
            }

            if(shouldPlayNervousAnim) {
                // Animacao
				if(grocery.groceryAnim != null) {
                    grocery.groceryAnim.PlayBodyAnim(ReactionType.Nervous);
                }
                // Audio
                if(nervousSound != null && nervousSoundInstance == -1) {
                    // The handle is kept so the else branch can stop the sound and reset it to -1,
                    // allowing a later restart.
                    nervousSoundInstance = Managers.Audio.PlaySound(nervousSound, true, true);
                }
            }
            else {
                // Animacao
                Managers.Audio.StopSound(nervousSoundInstance);
                nervousSoundInstance = -1;

				if(grocery.groceryAnim != null) {
                    grocery.groceryAnim.StopBodyAnim(ReactionType.Nervous);
                }
            }

			if(shouldPlayNervousFace) {
				if(grocery.groceryAnim != null) {
                    grocery.groceryAnim.PlayFaceAnim(ReactionType.Nervous);
                }
            }
            else {
				if(grocery.groceryAnim != null) {
                    grocery.groceryAnim.StopFaceAnim(ReactionType.Nervous);
                }
            }

            // Cleared so the next Update starts accumulating from this grocery's own weight again.
            weightContribution = 0;

            // In placement all per-frame weight data are rebuilt from the grid in Update, so they
            // are cleared every frame.
            if(Managers.Game.currentShift.gameplayState == GameplayState.PLACEMENT) {
                if(grocery.groceryDebug != null) {
					grocery.groceryDebug.UpdateWeightLabel(groceriesApplyingWeight, weightFromAbove);
                }

                potentialAppliedWeight.Clear();
                potentialAppliedBaseWeight.Clear();
                groceriesApplyingWeight.Clear();
                groceriesBelow.Clear();
            }

            if(Managers.Game.currentShift.gameplayState == GameplayState.BAGCHECK) {
                // Collision data gathered by the physics callbacks have now been used by Update
                // and ReactToWeight, so they are dropped and the next reports start fresh.
                if(ranCollisionUpdates) {

					if(grocery.groceryDebug != null) {
						grocery.groceryDebug.UpdateWeightLabel(groceriesApplyingWeight, weightFromAbove);
					}

                    highestVelocityCollision = Vector3.zero;
                    ranCollisionUpdates = false;
                    groceriesApplyingWeight.Clear();
                    groceriesBelow.Clear();
                    potentialAppliedWeight.Clear();
                    potentialAppliedBaseWeight.Clear();
                }
            }

            // Destroyed last, after its reactions and cleanup for this frame have run.
            if(shouldBeDestroyed) {
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Only a released grocery that has landed contributes. Its own weight is checked against
    /// fallBreakThreshold and added to weightContribution, which may already hold weight pushed in
    /// earlier this frame. The total is then split evenly among the non-falling groceries below.
    /// Resetting fallDistance makes the impact count once; afterwards CalculateWeightPlacement(0)
    /// gives only baseWeight.
    /// </summary>
    private void ApplyWeightPlacement() {
        if(grocery.state == GroceryState.RELEASED && !grocery.falling) {
			float weight = CalculateWeightPlacement(grocery.fallDistance);
			
			if(fragilityEnabled && fallBreakThreshold > 0) {
				if(weight >= fallBreakThreshold) {
	                BecomeBroken();
	            }
			}

            weightContribution += weight;

            for(int i = 0; i < groceriesBelow.Count; i++) {
                if(!groceriesBelow[i].falling) {
                    groceriesBelow[i].fragility.ReceiveWeightPlacement(this, weightContribution / (float)groceriesBelow.Count);
                }
            }

            grocery.fallDistance = 0;
        }
    }

    /// <summary>
    /// For a falling or dragged grocery, this estimates the load on the groceries it would land on,
    /// using the remaining drop plus the distance already fallen. Each of them gets an equal share
    /// of that weight and of baseWeight.
    /// </summary>
    private void ApplyEstimatedWeightPlacement() {
        if(grocery.state != GroceryState.ONCONVEYOR) {
            if(grocery.falling || grocery.state == GroceryState.DRAGGED) {
                List<BAG_Grocery> grocsBelow = Managers.Game.currentShift.grid.GetGroceriesBelow(grocery);
                int fallDistance = Managers.Game.currentShift.grid.GetDistanceToGroceriesBelow(grocery);

                for(int i = 0; i < grocsBelow.Count; i++) {
                    float weight = CalculateWeightPlacement(fallDistance + grocery.fallDistance);
                    grocsBelow[i].fragility.MightReceiveWeight(this, weight / (float)grocsBelow.Count, grocery.groceryData.baseWeight / (float)grocsBelow.Count);
                }
            }
        }
    }

    /// <summary>
    /// Counterpart of ApplyWeightPlacement for bag check: the weight comes from the strongest
    /// collision velocity, and every grocery below gets a share, with no falling filter.
    /// </summary>
    private void ApplyWeightPhysics() {
        if(GetComponent<Rigidbody>() != null) {
            float weight = CalculateWeightPhysics(highestVelocityCollision);
            
            if(fragilityEnabled && fallBreakThreshold > 0) {
                if(weight >= fallBreakThreshold) {
                    BecomeBroken();
                }
            }
            
            weightContribution += weight;

            for(int i = 0; i < groceriesBelow.Count; i++) {
                groceriesBelow[i].fragility.ReceiveWeightPhysics(this, weightContribution / (float)groceriesBelow.Count);
            }
        }
    }

    /// <summary>
    /// In a bag-check frame without collisions this returns early, so weightFromAbove keeps its
    /// last value. A load between stressThreshold and breakThreshold queues ShowTimer after the
    /// settle time; a load that drops below stress pauses a visible timer and removes it after a
    /// delay.
    /// </summary>
    private void ReactToWeight() {
        if(Managers.Game.currentShift.gameplayState == GameplayState.BAGCHECK && !ranCollisionUpdates) {
            return;
        }   

        weightFromAbove = 0;
        foreach(KeyValuePair<BAG_Fragility, float> pair in groceriesApplyingWeight) {
            weightFromAbove += pair.Value;
        }

        if(weightFromAbove >= breakThreshold) {
            BecomeBroken();
        }
        else if(weightFromAbove >= stressThreshold) {
            if(fragilityTimer == null && !IsInvoking("ShowTimer")) {
                // One call is queued at a time; the recheck in ShowTimer stops it from starting a
                // timer once the weight has dropped again.
                Invoke("ShowTimer", Settings.Gameplay.grocerySettleTime);
            } 
        }

        if(weightFromAbove < stressThreshold) {
            if(fragilityTimer) {
                StartCoroutine("DelayBeforeRemovingTimer");
            }
        }
    }

    /// <summary>
    /// Break check: the worst case, full potential weight including impact speed plus the current
    /// load, triggers body and face. For example, with breakThreshold 10, weightFromAbove 4 and
    /// potentialMax 7, the sum is 11, so both flags are set. Stress check: the base shares, which
    /// are what would remain after impact, trigger only the face.
    /// </summary>
    private void ReactToEstimatedWeight() {
        float potentialMax = 0;
        float potentialBaseShare = 0;

        foreach(KeyValuePair<BAG_Fragility, float> pair in potentialAppliedWeight) {
            potentialMax += pair.Value;
        }
        foreach(KeyValuePair<BAG_Fragility, float> pair in potentialAppliedBaseWeight) {
            potentialBaseShare += pair.Value;
        }

        if(potentialMax + weightFromAbove >= breakThreshold) {
            shouldPlayNervousAnim = true;
            shouldPlayNervousFace = true;
        }
        else if(potentialBaseShare + weightFromAbove >= stressThreshold) {
            shouldPlayNervousFace = true;
        }
    }

    private void OnCollisionEnter(Collision collision) {
        RespondToCollision(collision);
    }

    /// <summary>
    /// Stay reports resting contacts on every physics step, so a settled stack keeps feeding
    /// weight.
    /// </summary>
    private void OnCollisionStay(Collision collision) {
        RespondToCollision(collision);
    }

    /// <summary>
    /// For a contact with another rigidbody, signal flips the normal when the contact's
    /// thisCollider belongs to the other body, so the angle is judged from this grocery's side. A
    /// normal within 45 degrees of up marks that body as below, and only the first such contact
    /// counts. Contacts without a rigidbody only update the impact velocity.
    /// </summary>
    void RespondToCollision(Collision collision) {
        if(Managers.Game.currentShift.gameplayState == GameplayState.BAGCHECK) {
            if(collision.rigidbody != null) {
                int signal = 1;
                ContactPoint contact;
                for(int i = 0; i < collision.contacts.Length; i++) {
                    contact = collision.contacts[i];
                    if(contact.thisCollider.attachedRigidbody != rigidbody) {
                        signal = -1;
                    }
                    else {
                        signal = 1;
                    }

                    if(Vector3.Angle(contact.normal * signal, Vector3.up) < 45f) {
                        BAG_Grocery neighbor = collision.rigidbody.GetComponent<BAG_Grocery>();
                        if(!groceriesBelow.Contains(neighbor)) {
                            groceriesBelow.Add(neighbor);
                        }

                        if(Mathf.Abs(collision.relativeVelocity.sqrMagnitude) > highestVelocityCollision.sqrMagnitude) {
                            highestVelocityCollision = collision.relativeVelocity;
                        }

                        break;
                    }
                }
            }
            else {
                if(Mathf.Abs(collision.relativeVelocity.sqrMagnitude) > highestVelocityCollision.sqrMagnitude) {
                    highestVelocityCollision = collision.relativeVelocity;
                }
            }

            ranCollisionUpdates = true;
        }
    }

    /// <summary>
    /// If the source has pushed before, its old value is subtracted and the new one stored, so
    /// weightContribution holds only its latest value; for example, pushes of 3 then 5 leave 5, not
    /// 8. The updated total is forwarded down, skipping any grocery below that already pushes onto
    /// this one, which stops two groceries from feeding each other endlessly.
    /// </summary>
    public void ReceiveWeightPhysics(BAG_Fragility otherFragility, float weightValue) {
        if(groceriesApplyingWeight.ContainsKey(otherFragility)) {
            weightContribution -= groceriesApplyingWeight[otherFragility];
            groceriesApplyingWeight[otherFragility] = weightValue;
        }
        else {
            groceriesApplyingWeight.Add(otherFragility, weightValue);
        }

        weightContribution += weightValue;

        for(int i = 0; i < groceriesBelow.Count; i++) {
            if(!groceriesApplyingWeight.ContainsKey(groceriesBelow[i].fragility)) {
                groceriesBelow[i].fragility.ReceiveWeightPhysics(this, weightContribution / (float)groceriesBelow.Count);
            }
        }
    }

    /// <summary>
    /// The grid is queried here instead of using groceriesBelow, because this can be called before
    /// this grocery's own Update has filled that list. A falling grocery with nothing below ignores
    /// the weight.
    /// </summary>
    public void ReceiveWeightPlacement(BAG_Fragility otherFragility, float weightValue) {
        List<BAG_Grocery> grocsBelow = new List<BAG_Grocery>(MAX_GROCERIES);
        Managers.Game.currentShift.grid.GetNeighbors(grocery, Direction.BELOW, ref grocsBelow, true);

        if(grocsBelow.Count == 0 && grocery.falling) {
            return;
        }

        if(groceriesApplyingWeight.ContainsKey(otherFragility)) {
            weightContribution -= groceriesApplyingWeight[otherFragility];
            groceriesApplyingWeight[otherFragility] = weightValue;
        }
        else {
            groceriesApplyingWeight.Add(otherFragility, weightValue);
        }

        weightContribution += weightValue;

        for(int i = 0; i < grocsBelow.Count; i++) {
            if(!grocsBelow[i].falling && !groceriesApplyingWeight.ContainsKey(grocsBelow[i].fragility)) {
                grocsBelow[i].fragility.ReceiveWeightPlacement(this, weightContribution / (float)grocsBelow.Count);
            }
        }
    }

    /// <summary>
    /// The shares are added per source, and base shares are recorded only for a dragged source.
    /// They are forwarded down, still keyed by the original source and divided equally, skipping
    /// groceries already present in either potential dictionary.
    /// </summary>
    public void MightReceiveWeight(BAG_Fragility otherFragility, float weightValue, float baseWeightShare) {
        if(potentialAppliedWeight.ContainsKey(otherFragility)) {
            potentialAppliedWeight[otherFragility] += weightValue;
        }
        else {
            potentialAppliedWeight.Add(otherFragility, weightValue);
        }

        if(otherFragility.grocery.state == GroceryState.DRAGGED) {
            if(potentialAppliedBaseWeight.ContainsKey(otherFragility)) {
                potentialAppliedBaseWeight[otherFragility] += baseWeightShare;
            }
            else {
                potentialAppliedBaseWeight.Add(otherFragility, baseWeightShare);
            }
        }

        List<BAG_Grocery> grocsBelow = new List<BAG_Grocery>(MAX_GROCERIES);
        Managers.Game.currentShift.grid.GetNeighbors(grocery, Direction.BELOW, ref grocsBelow, true);

        for(int i = 0; i < grocsBelow.Count; i++) {
            if(!potentialAppliedWeight.ContainsKey(grocsBelow[i].fragility) && !potentialAppliedBaseWeight.ContainsKey(grocsBelow[i].fragility)) {
                grocsBelow[i].fragility.MightReceiveWeight(otherFragility, weightValue / (float)grocsBelow.Count, baseWeightShare / (float)grocsBelow.Count);   
            }
        }
    }

    /// <summary>
    /// This interpolates linearly from baseWeight at distance 0 to maxWeight at
    /// gridDistToMaxVelocity or beyond. For example, with base 2, max 6 and gridDist 4, a fall of 2
    /// gives t=0.5 and weight 4, while a fall of 7 clamps to 4 and gives 6.
    /// </summary>
    public float CalculateWeightPlacement(int fallDistance) {
        float t = Mathf.Clamp(fallDistance, 0, grocery.groceryData.gridDistToMaxVelocity);
        float weightValue = Mathf.Lerp(grocery.groceryData.baseWeight, grocery.groceryData.maxWeight, t / grocery.groceryData.gridDistToMaxVelocity);

        return weightValue;
    }

    /// <summary>
    /// Below baseVelocity, or when baseVelocity equals maxVelocity, the result is baseWeight;
    /// otherwise it interpolates linearly. With base 2, max 10, baseVelocity 1 and maxVelocity 5, a
    /// speed of 3 gives t=0.5 and weight 6. A speed of 4.95 gives t=0.9875, which Ceil rounds to 1
    /// for weight 10; Mathf.Lerp clamps any larger t to 1.
    /// </summary>
    public float CalculateWeightPhysics(Vector3 velocity) {
        float t;
        float vel = Mathf.Abs(velocity.magnitude);

        if(vel < grocery.groceryData.baseVelocity || grocery.groceryData.baseVelocity == grocery.groceryData.maxVelocity) {
            t = 0f;
        }
        else {
            t = (vel - grocery.groceryData.baseVelocity) / (grocery.groceryData.maxVelocity - grocery.groceryData.baseVelocity);
        }

        if(t > 0.98) {
            t = Mathf.Ceil(t);
        }

        float weightValue = Mathf.Lerp(grocery.groceryData.baseWeight, grocery.groceryData.maxWeight, t);

        return weightValue;
    }

    private void ShowTimer() {
        // Checked again because the load may have dropped during the Invoke delay.
        if(weightFromAbove < stressThreshold) {
            return;
        }
        
        // Timer
        if(Managers.Game.currentShift.gameplayState != GameplayState.RESULTS) {
            if(fragilityTimer == null) {
                // Placed 4 units along negative z from the grocery.
                fragilityTimer = Instantiate(Settings.Gameplay.fragilityTimerPrefab, transform.position + Vector3.back * 4, Quaternion.identity) as GameObject;
            }
            
            if(fragilityTimer != null) {

                // The timer duration depends on the state; in other states the timer is created
                // but StartTimer is not called.
                if(Managers.Game.currentShift.gameplayState == GameplayState.PLACEMENT) {
                    fragilityTimer.GetComponent<BAG_FragilityTimer>().StartTimer(Settings.Gameplay.stressTimerValue, this);
                }
                else if(Managers.Game.currentShift.gameplayState == GameplayState.BAGCHECK) {
                    fragilityTimer.GetComponent<BAG_FragilityTimer>().StartTimer(Settings.Gameplay.stressTimerValueBagging, this);
                }

                // Animacao
                if(grocery.groceryAnim != null) {
                    grocery.groceryAnim.PlayFaceAnim(ReactionType.LookUp);
                }
            }
        }
    }

    /// <summary>
    /// This pauses the timer, then waits delayBeforeStoppingTimer seconds. If the load climbs back
    /// to stressThreshold, the timer resumes and the coroutine exits; if the timer disappears, it
    /// simply exits. Otherwise the timer is cancelled and the stress sound stopped.
    /// </summary>
    private IEnumerator DelayBeforeRemovingTimer() {
        
        if(fragilityTimer != null) {
            fragilityTimer.GetComponent<BAG_FragilityTimer>().PauseTimer();
        }

        float waitTime = Settings.Gameplay.delayBeforeStoppingTimer;

        while(waitTime > 0) {
            if(fragilityTimer == null) yield break;

            if(weightFromAbove >= stressThreshold) {
                fragilityTimer.GetComponent<BAG_FragilityTimer>().ResumeTimer();
                yield break;
            }
            waitTime -= Time.deltaTime;
            yield return null;
        }

        // Timer
        if(fragilityTimer != null) {
            Managers.Audio.StopSound(stressSoundInstance);
            fragilityTimer.GetComponent<BAG_FragilityTimer>().CancelTimer();
        }

        // Animacao
        if(grocery.groceryAnim != null) {
            grocery.groceryAnim.StopFaceAnim(ReactionType.LookUp);
        }
    }

    /// <summary>
    /// Runs only once, guarded by isBroken and fragilityEnabled. Dragging stops first, and the
    /// event fires before the data are marked broken. Without a brokenPrefab, the grocery is marked
    /// broken but stays in place and is not destroyed.
    /// </summary>
    public void BecomeBroken() {
        if(!grocery.groceryData.isBroken && fragilityEnabled) {

            if(grocery.state == GroceryState.DRAGGED) {
                Managers.GroceryDrag.StopDragging();
            }

            Managers.Events.FireEvent(new EventGroceryBroken(grocery.groceryData));
            grocery.groceryData.isBroken = true;

            if(brokenSound != null) {
                Managers.Audio.PlaySound(brokenSound);
            }

			PlayBrokenGroceryVFX();

            //should just destroy the grocery, not replace it with a broken version
            if(Managers.Game.currentShift.GetType() == typeof(BAG_RampageMode)) {

                Managers.Game.currentShift.bag.bagData.groceries.Remove(grocery.groceryData);
                shouldBeDestroyed = true;
                return;
            }

            if(brokenPrefab != null) {
                // The replacement copies scale, gravity and the bag and last-grocery flags, has
                // its fragility disabled so it cannot break again, and takes this grocery's place
                // in the bag's list.
                GameObject broken = Instantiate(brokenPrefab, transform.position, transform.rotation) as GameObject;
                if(broken != null) {
					BAG_Grocery brokenGroceryComponent = broken.GetComponent<BAG_Grocery>();
					GroceryData brokenGroceryData = brokenGroceryComponent.groceryData;

                    broken.transform.localScale = transform.localScale;
                    brokenGroceryComponent.CalculateTransformOffsets();
					brokenGroceryComponent.gravity = grocery.gravity;
                    brokenGroceryComponent.isBagged = grocery.isBagged;
                    brokenGroceryComponent.isLastGrocery = grocery.isLastGrocery;
                    brokenGroceryComponent.fragility.fragilityEnabled = false;

                    if(brokenGroceryData != null) {
                        brokenGroceryData.owner = brokenGroceryComponent;
                        brokenGroceryData.isBroken = true;
						brokenGroceryData.groceryType = grocery.groceryData.groceryType;
                    }
                    
                    brokenGroceryComponent.GotoState(GroceryState.RELEASED);

                    Util.SetLayerRecursively(broken, LayerMask.LayerToName(gameObject.layer));
                    Managers.Game.currentShift.bag.bagData.groceries.Add(brokenGroceryData);
                    Managers.Game.currentShift.bag.bagData.groceries.Remove(grocery.groceryData);

                    // Only the first matching child is disabled: the dynamic collider in
                    // placement, the placement collider in bag check.
                    foreach(Transform child in broken.transform) {
                        if(Managers.Game.currentShift.gameplayState == GameplayState.PLACEMENT && child.tag == "Collision_Dynamic") {
                            child.gameObject.SetActiveRecursively(false);
                            break;
                        }
                        else if(Managers.Game.currentShift.gameplayState == GameplayState.BAGCHECK && child.tag == "Collision_Placement") {
                            child.gameObject.SetActiveRecursively(false);
                            break;

                        }
                    }
                    
                    shouldBeDestroyed = true;
                }
            }
        }
    }

	/// <summary>
	/// The effect is moved 5 units along world negative z, then offset by fragilityTimerOffset
	/// along its own axes. It is destroyed after its clip length only when the prefab has an
	/// Animation component.
	/// </summary>
	public void PlayBrokenGroceryVFX() {
		if(brokenVFX != null) {
            GameObject brokenVFXInstance = Instantiate(brokenVFX, transform.position, transform.rotation) as GameObject;
            brokenVFXInstance.transform.Translate(Vector3.back * 5, Space.World);
            brokenVFXInstance.transform.Translate(fragilityTimerOffset, Space.Self);

            if(brokenVFX.GetComponent<Animation>() != null) {
                Destroy(brokenVFXInstance, brokenVFXInstance.GetComponent<Animation>().clip.length);
            }
        }
	}

}
