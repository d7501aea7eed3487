/*
 * Tracks a count held in goalValue, shows it on a HUD label set, grades it against three inspector
 * thresholds and rolls it up on the results screen. Show must run before Update or Hide, since
 * both walk the labels it collects. Update rewrites the labels when goalValue changes.
 * DoResultsPanelTally counts up from zero to goalValue and awards stars as each threshold is
 * passed, and SkipTally cuts that roll short.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("BagIt_StarGoals/Items Bagged")]
public class BAG_GoalItemsBagged : BAG_StarGoal
{
    public int baggedForOneStar;
    public int baggedForTwoStars;
    public int baggedForThreeStars;

    private bool skipTally;
    private SpriteText[] scoreLabels;
    /// <summary>
    /// Last value written to the labels. It starts at 0, matching the "0" that Show writes, so
    /// nothing is rewritten until the count moves.
    /// </summary>
    private float prevGoalValue;

    private void Update()
    {
        if ( prevGoalValue != goalValue )
        {
            foreach ( SpriteText label in scoreLabels )
            {
                label.Text = string.Format( "{0}", goalValue );
            }
            prevGoalValue = goalValue;
        }
    }

    public override void Show()
    {
        GameObject ScoreHud = Instantiate( Settings.Gui.itemsSavedPrefab ) as GameObject;
        ScoreHud.transform.parent = Managers.Game.currentShift.hud.topLeft.transform;
        ScoreHud.transform.localPosition = new Vector3( 0.3f, -0.55f, 0f );
        scoreLabels = ScoreHud.GetComponentsInChildren<SpriteText>();
        foreach ( SpriteText label in scoreLabels )
        {
            label.Text = "0";
        }
    }

    public override void Hide()
    {
        foreach ( SpriteText label in scoreLabels )
        {
            label.Hide( true );
        }
    }

    public override float GetStarValue( int starIndex )
    {
        switch ( starIndex )
        {
            case 0: return baggedForOneStar;
            case 1: return baggedForTwoStars;
            case 2: return baggedForThreeStars;
            default: return 0;
        }
    }

    public override int GetStarsAchieved()
    {
        // Thresholds are checked from highest down, so the first match is the best grade; with
        // thresholds 5, 10, 20 and a count of 12, the three-star test fails, the two-star test
        // passes and 2 is returned.
        if ( goalValue >= baggedForThreeStars )
        {
            return 3;
        }
        else if ( goalValue >= baggedForTwoStars )
        {
            return 2;
        }
        else if ( goalValue >= baggedForOneStar )
        {
            return 1;
        }
        return 0;
    }

    public override IEnumerator DoResultsPanelTally( BAG_Results resultsScreen )
    {
        // Elapsed time comes from the system clock between frames rather than Unity's frame delta,
        // so the roll speed is in units per wall-clock second; at the default tallySpeed of 10, a
        // count of 25 takes about 2.5 seconds.
        System.DateTime lastTime = System.DateTime.Now;

        // start tallying
        AudioClip tallySound = (AudioClip)ResourceManager.gameplayBundle.RetrieveAsset( "BAG_SFX_UI_Results_ScoreRoll_02" );
        int tallySoundInstance = Managers.Audio.PlaySound( tallySound, true, true );

        float tallyTextValue = 0;
        resultsScreen.SetTallyValue( tallyTextValue.ToString() );
        // Stars are awarded as the rolling value crosses each threshold, so AchieveStar can be
        // called for the same star on many frames.
        while ( tallyTextValue < goalValue && !skipTally )
        {
            System.DateTime currentTime = System.DateTime.Now;
            float elapsedTime = ( float )currentTime.Subtract( lastTime ).TotalSeconds;
            lastTime = currentTime;

            tallyTextValue += tallySpeed * elapsedTime;
            tallyTextValue = Mathf.Clamp( tallyTextValue, 0f, goalValue );
            resultsScreen.SetTallyValue( string.Format( "{0:#######}", tallyTextValue ) );

            if ( tallyTextValue >= baggedForOneStar )
            {
                resultsScreen.AchieveStar( 0 );
            }
            if ( tallyTextValue >= baggedForTwoStars )
            {
                resultsScreen.AchieveStar( 1 );
            }
            if ( tallyTextValue >= baggedForThreeStars )
            {
                resultsScreen.AchieveStar( 2 );
            }

            yield return null;
        }
        // The "#" pattern prints nothing for zero, so a zero count keeps the "0" written before
        // the loop.
        if ( goalValue > 0 )
        {
            resultsScreen.SetTallyValue( string.Format( "{0:#######}", goalValue ) );
        }
        // Stars are checked again against the true count, so a skipped roll still awards each star
        // the count has earned.
        if ( goalValue >= baggedForOneStar )
        {
            resultsScreen.AchieveStar( 0 );
        }
        if ( goalValue >= baggedForTwoStars )
        {
            resultsScreen.AchieveStar( 1 );
        }
        if ( goalValue >= baggedForThreeStars )
        {
            resultsScreen.AchieveStar( 2 );
        }

        Managers.Audio.StopSound( tallySoundInstance );
    }

    public override string GetFailMessage()
    {
        if (failMessage == string.Empty)
        {
            failMessage = "GamePlay.Goals.ItemsBagged.Fail";
        }
        return LanguageManager.String_TryGetValue(failMessage);
    }

    public override void SkipTally()
    {
        skipTally = true;
    }
}
