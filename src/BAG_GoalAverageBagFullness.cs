/*
 * A medal goal that passes when the average fullnessPercent of bags finished since the component
 * was enabled reaches bagFullnessThreshold. OnEnable clears the running total and the count and
 * subscribes to EventBagFinished, each finished bag adds to both, and MedalConditionsMet compares
 * the truncated average.
 */
using UnityEngine;

[AddComponentMenu("BagIt_Goals/Average Bag Fullness")]
public class BAG_GoalAverageBagFullness 
: BAG_Goal 
{
    public float bagFullnessThreshold = 60.0f;
    float bagFullnessTotal;
    int bagCount;

    //---------------------------------------------------------------------------
    void OnEnable() 
    {
        // Each enable starts a fresh tally.
        bagFullnessTotal = 0.0f;
        bagCount = 0;
		
		Managers.Events.AddListener( OnBagFinished, EventKind.EventBagFinished );
    }

    //---------------------------------------------------------------------------
    void OnDisable() 
    {
		Managers.Events.RemoveListener( OnBagFinished, EventKind.EventBagFinished );
    }

    //---------------------------------------------------------------------------
    public override bool MedalConditionsMet() 
    {
        // Example: bags at 50 and 75 average 62.5, which truncates to 62 and meets the default 60.
        if( CalculateAverageFullness() >= bagFullnessThreshold ) {
            return true;
        }
        return false;
    }

    //---------------------------------------------------------------------------
    public override GameObject GetMedalIcon() 
    {
        return Settings.Gui.bagCountMedalPrefab;
    }

    //---------------------------------------------------------------------------
    void OnBagFinished( EventBase evt ) 
    {
		BagData bagData = (BagData)evt.userInfo;
        bagFullnessTotal += bagData.fullnessPercent;
        bagCount++;
    }

    //---------------------------------------------------------------------------
    int CalculateAverageFullness() 
    {
        // Truncated toward zero: an average of 59.9 becomes 59 and fails a threshold of 60. With
        // no bags the average is 0.
        return bagCount == 0 ? 0 : (int)( bagFullnessTotal / (float)bagCount );
    }
}
