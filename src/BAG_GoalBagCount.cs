/*
 * A medal goal that passes while the number of bags finished since the component was enabled stays
 * at or below maxNumBags. Its end condition reverses the base class: the goal ends only once the
 * limit is exceeded and the shift reports that it has reached its end. The fail message defaults
 * to its own key.
 */
using UnityEngine;

[AddComponentMenu("BagIt_Goals/Use Few Bags")]
public class BAG_GoalBagCount 
: BAG_Goal {
    public int maxNumBags = 3;
    int bagCount;

    //---------------------------------------------------------------------------
    void OnEnable() 
    {
        bagCount = 0;
		Managers.Events.AddListener( OnBagFinished, EventKind.EventBagFinished );
    }

    //---------------------------------------------------------------------------
    void OnDisable() 
    {
		Managers.Events.RemoveListener( OnBagFinished, EventKind.EventBagFinished );
    }

    //---------------------------------------------------------------------------
    void OnBagFinished( EventBase evtBase ) 
    {
        bagCount++;
    }

    //---------------------------------------------------------------------------
    public override bool MedalConditionsMet() 
    {
        // Example: with the default limit of 3, three bags pass and a fourth fails.
        if( bagCount <= maxNumBags ) {
            return true;
        }
        return false;
    }
	
	//---------------------------------------------------------------------------
    public override bool EndConditionsMet() 
    {
        // Within the limit this goal never ends the shift on its own.
        if( bagCount <= maxNumBags ) {
            return false;
        }
        else
        {
			// We Are Over, but we also need to make sure all customers are gone.
        	if( Managers.Game.currentShift.ReachedShiftEnd() )
			{
	            return true;
			}
			return false;
        }
    }

    //---------------------------------------------------------------------------
    public override GameObject GetMedalIcon() 
    {
        return Settings.Gui.bagCountMedalPrefab;
    }
	
	//---------------------------------------------------------------------------
	public override string GetFailMessage()
	{
		if( failMessage == string.Empty )
		{
			failMessage = "GamePlay.Goals.BagCounts.Fail";
		}
		return LanguageManager.String_TryGetValue( failMessage );
	}
}
