/*
 * Runs a rampage shift: one customer feeds groceries into a single bag, with no replacement bags.
 * The background sprites are tinted red, and rampage music plays. PlayShift keeps spawning
 * groceries until the bag is gone or everything has been bagged, and then records the customer's
 * data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



#region BAG_RampageMode
[AddComponentMenu("BagIt_Modes/Rampage Mode")]
public class BAG_RampageMode : BAG_BaseMode
{
    private BAG_Customer customer;

    // user options
    public bool autobagAtEnd = true;

    // Use this for initialization
    protected override void Initialize()
    {
        // An existing scoring rules component wins; rampage hooks are added only when none is
        // present.
        scoringRules = GetComponent<BAG_BaseScoringRules>();
        if (scoringRules == null)
            scoringRules = gameObject.AddComponent<BAG_RampageScoringHooks>();

        base.Initialize();
    }
	
	#region Event Listeners
    /// <summary>
    /// No extra listeners; both methods only call the base class.
    /// </summary>
    protected override void AddEventListeners()
    {
        base.AddEventListeners();
    }

    protected override void RemoveEventListeners()
    {
        base.RemoveEventListeners();
    }
    #endregion

    protected override void SetupEnvironment()
    {
        base.SetupEnvironment();

        AudioClip[] music = new AudioClip[1];
        music[0] = (AudioClip)ResourceManager.rampageBundle.RetrieveAsset("Bag_Music_Rampage_C_02");

        Managers.Audio.PlayMusicSequence("level.rampage", null, music, true, 0.5f, false);

        // set all the background objects to red
        foreach (Transform background in backgroundGO.transform)
        {
            SpriteRoot spriteRoot = background.GetComponent<SpriteRoot>();
            if (spriteRoot != null)
            {
                spriteRoot.SetColor(Color.red);
            }
        }
    }

    #region BAG_BaseMode: Incremental Steps
    protected override IEnumerator StartShift()
    {
        hud.ShowHUD();

        yield return null;
    }

    protected override IEnumerator PlayShift()
    {
        // Only the first customer is used.
        customer = customers[0];
        if (customer == null)
        {
            Debug.LogError("No customers defined!  A customer is needed to act as a source of groceries.");
            yield break;
        }

        customer.BeginCustomer();

        gameplayState = GameplayState.PLACEMENT;
        while (!shiftEnded)
        {
            // feed conveyor groceries from customer
            if (customer.HasGroceries() &&
                conveyor.ReadyToSpawnGrocery())
            {
                conveyor.SpawnGrocery(customer.GetNextGroceryObject());
            }

            // if there is no bag or there are no groceries left, end shift
            if (bag == null || bag.bagData.groceries.Count == 0 && !customer.HasGroceries() && !conveyor.HasGroceries())
            {
                shiftEnded = true;
            }

            yield return null;

        } // --- END of 'while(!shiftEnded)' loop ---

        customer.EndCustomer();

        // The customer's data goes into the slot at currentCustomerIndex, which this mode never
        // advances.
        finishedCustomers[currentCustomerIndex] = customer.customerData;

    }
	
	protected override IEnumerator EndShift()
	{
        hud.HideHUD();

		yield return null;
	}
	#endregion

	#region BAG_BaseMode: Abstract Methods
	override public bool ShouldSpawnNewBag()
	{
		// Returning false keeps the shift on one bag.
		return false;
	}
	#endregion
}
#endregion
