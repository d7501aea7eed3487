/*
 * Times the placement phase in goalValue and grades the elapsed seconds against three thresholds
 * whose order picks the mode. When the thresholds strictly increase, the player earns stars by
 * lasting longer. Otherwise a lower time earns more stars, and the first star is given whatever
 * the time. Awake fixes the mode once, and Update adds frame time only while the shift is in
 * placement. GetStarsAchieved, GetStarPercents and DoResultsPanelTally each branch on that mode.
 * The results tally reveals stars one by one with pauseTime between them, and SkipTally sets that
 * pause to zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("BagIt_StarGoals/Time Elapsed")]
public class BAG_GoalTimeElapsed : BAG_StarGoal
{
    public float oneStarSeconds;
    public float twoStarSeconds;
    public float threeStarSeconds;

    private bool survivalMode;
    private float pauseTime = 0.5f;
    private SpriteText[] scoreLabels;

    private void Awake()
    {
        // For example, thresholds of 30, 60 and 90 seconds for one, two and three stars select
        // survival mode, while 90, 60, 30 or any equal pair leaves the lower-is-better mode.
        if ( threeStarSeconds > twoStarSeconds && twoStarSeconds > oneStarSeconds )
        {
            // According to the rule the user needs to survive past time threshold instead of trying to get under or equal a given
            // time threshold
            survivalMode = true;
        }
    }

    private void Update()
    {
        if ( Managers.Game.currentShift.gameplayState == GameplayState.PLACEMENT )
        {
            // Time.deltaTime follows Unity's time scale, so the timer advances with scaled game
            // time.
            goalValue += Time.deltaTime;
            foreach ( SpriteText label in scoreLabels )
            {
                label.Text = Util.FormatMinSec( goalValue );
            }
        }
    }

    public override void Show()
    {
        GameObject timeHud = Instantiate( Settings.Gui.timerPrefab ) as GameObject;
        timeHud.transform.parent = Managers.Game.currentShift.hud.topLeft.transform;
        timeHud.transform.localPosition = new Vector3( 0.3f, -0.55f, 0f );
        scoreLabels = timeHud.GetComponentsInChildren<SpriteText>();
        foreach ( SpriteText label in scoreLabels )
        {
            label.Text = Util.FormatMinSec( 0 );
        }
    }

    public override void Hide()
    {
        foreach (SpriteText label in scoreLabels)
        {
            label.Hide(true);
        }
    }

    public override float GetStarValue( int starIndex )
    {
        switch ( starIndex )
        {
            case 0: return oneStarSeconds;
            case 1: return twoStarSeconds;
            case 2: return threeStarSeconds;
            default: return 0;
        }
    }

    public override string GetFormattedStarValue( int starIndex )
    {
        return Util.FormatMinSec( GetStarValue( starIndex ) );
    }

    public override int GetStarsAchieved()
    {
        // Starts at one star, so the lower-is-better branch never returns zero, and in survival
        // mode a time short of every threshold still returns 1.
        int achieved = 1;
        if ( survivalMode == true )
        {
            if ( ( int )goalValue >= threeStarSeconds )
            {
                achieved = 3;
            }
            else if ( ( int )goalValue >= twoStarSeconds )
            {
                achieved = 2;
            }
            else if ( ( int )goalValue >= oneStarSeconds )
            {
                achieved = 1;
            }
        }
        else
        {
            // Seconds are truncated first: with thresholds 60, 45, 30, a time of 45.8 counts as 45
            // and earns two stars.
            if ( ( int )goalValue <= threeStarSeconds )
            {
                achieved = 3;
            }
            else if ( ( int )goalValue <= twoStarSeconds )
            {
                achieved = 2;
            }
            else if ( ( int )goalValue <= oneStarSeconds )
            {
                achieved = 1;
            }
        }

        return achieved;
    }

    public override void GetStarPercents( ref float[] starPercents )
    {
        if ( survivalMode == true )
        {
             base.GetStarPercents( ref starPercents );
        }
        else
        {
            // In this mode each star bar is all or nothing: a bar is full when the truncated time
            // is within its threshold and empty otherwise, and the first bar is always full.
            if ( ( int )goalValue <= threeStarSeconds )
            {
                starPercents[ 2 ] = 1;
            }
            else
            {
                starPercents[ 2 ] = 0;
            }
            if ( ( int )goalValue <= twoStarSeconds)
            {
                starPercents[ 1 ] = 1;
            }
            else
            {
                starPercents[ 1 ] = 0;                
            }
            starPercents[ 0 ] = 1;
        }
    }

    public override IEnumerator DoResultsPanelTally( BAG_Results resultsScreen )
    {
        resultsScreen.SetTallyValue( Util.FormatMinSec( goalValue ) );
        // Each wait's length is read when it is created, so after SkipTally sets pauseTime to
        // zero, only the waits not yet started become instant.
        yield return new WaitForSeconds( pauseTime );

        if ( survivalMode == true )
        {
            if ( ( int )goalValue >= oneStarSeconds )
            {
                resultsScreen.AchieveStar( 0 );
            }
            yield return new WaitForSeconds( pauseTime );

            if ( ( int )goalValue >= twoStarSeconds )
            {
                resultsScreen.AchieveStar( 1 );
            }

            yield return new WaitForSeconds( pauseTime );
            if ( ( int )goalValue >= threeStarSeconds )
            {
                resultsScreen.AchieveStar( 2 );
            }
        }
        else
        {
            //Everyone gets a First Star
            resultsScreen.AchieveStar( 0 );
            yield return new WaitForSeconds( pauseTime );

            if ( ( int )goalValue <= twoStarSeconds )
            {
                resultsScreen.AchieveStar( 1 );
                yield return new WaitForSeconds( pauseTime );
            }

            if ( ( int )goalValue <= threeStarSeconds )
            {
                resultsScreen.AchieveStar( 2 );
            }
        }
    }

    public override void SkipTally()
    {
        pauseTime = 0;
    }
}
