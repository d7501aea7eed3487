/*
 * Base component for a goal scored by three stars: goalValue holds the measured amount, and each
 * subclass supplies the thresholds, the grading and the skip behaviour. It provides do-nothing HUD
 * hooks, a default fail-message key, linear star progress bars and an empty results tally.
 */
using UnityEngine;
using System.Collections;

public abstract class BAG_StarGoal : MonoBehaviour
{
    [HideInInspector]
    public float goalValue;

    public abstract int GetStarsAchieved();
    public abstract float GetStarValue( int starIndex );
    public abstract void SkipTally();

    /// <summary>
    /// Roll speed in goal units per second for subclass tallies; a subclass may replace it in
    /// Awake.
    /// </summary>
    public float tallySpeed = 10f;
    public string failMessage = string.Empty;

    public virtual void Show()
    {}

    public virtual void Hide()
    {}

    public virtual string GetFormattedStarValue( int starIndex )
    {
        return GetStarValue( starIndex ).ToString();
    }

    public virtual string GetFailMessage()
    {
        if (failMessage == string.Empty)
        {
            failMessage = "GamePlay.Goals.Star.Fail";
        }
        return LanguageManager.String_TryGetValue( failMessage );
    }

    // if some derived classes has other computations than just clamp 0-1: goalValue / goalThreshold then they must override this
    // method !!!
    public virtual void GetStarPercents( ref float[] starPercents )
    {
        // Each bar fills linearly across its own band. With thresholds 10, 20, 40 and a value of
        // 25, the bars read 1, 1 and 0.25, and a band of zero width copies the previous bar.
        starPercents[ 0 ] = Mathf.Clamp01( goalValue / GetStarValue( 0 ) );
        float diff1 = goalValue - GetStarValue( 0 );
        float range1 = GetStarValue( 1 ) - GetStarValue( 0 );
        if ( range1 != 0 )
        {
            starPercents[ 1 ] = Mathf.Clamp01( diff1 / range1 );
        }
        else
        {
            starPercents[ 1 ] = starPercents[ 0 ];
        }
        float diff2 = goalValue - GetStarValue( 1 );
        float range2 = GetStarValue( 2 ) - GetStarValue( 1 );
        if ( range2 != 0 )
        {
            starPercents[ 2 ] = Mathf.Clamp01( diff2 / range2 );
        }
        else
        {
            starPercents[ 2 ] = starPercents[ 1 ];
        }
    }

    public virtual IEnumerator DoResultsPanelTally( BAG_Results resultsScreen )
    {
        yield break;
    }
}
