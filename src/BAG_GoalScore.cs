/*
 * Keeps a score in goalValue, shows it on a HUD counter that rolls toward the current score each
 * frame, and grades it against three thresholds. Show creates the labels and syncs the rolling
 * value to the score, and Update does nothing until then. The HUD roll in TallyScore and the
 * results roll in DoResultsPanelTally are separate. The first runs on Unity frame time and can
 * move up or down, while the second counts up from zero on the system clock and awards stars as
 * thresholds are crossed. FormatValue gives the results screen and the star threshold labels the
 * same grouped-digit text.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("BagIt_StarGoals/Score")]
public class BAG_GoalScore : BAG_StarGoal
{
    public float oneStarThreshold;
    public float twoStarThreshold;
    public float threeStarThreshold;

    private bool skipTally;
    private SpriteText[] scoreLabels;
    /// <summary>
    /// Value currently shown on the HUD, trailing goalValue until TallyScore catches up.
    /// </summary>
    private float tallyValue;

    private void Awake()
    {
        // adjust speed
        tallySpeed = 1000f;
    }

    public override void Show()
    {
        GameObject ScoreHud = Instantiate( Settings.Gui.scorePrefab ) as GameObject;
        ScoreHud.transform.parent = Managers.Game.currentShift.hud.topLeft.transform;
        ScoreHud.transform.localPosition = new Vector3( 0.5f, -0.4f, 0f );
        scoreLabels = ScoreHud.GetComponentsInChildren<SpriteText>();
        foreach( SpriteText label in scoreLabels )
        {
            label.Text = ( (int) goalValue ).ToString();
        }
        // Starting the roll at the current score keeps the counter from rolling up from zero when
        // it is shown.
        tallyValue = goalValue;
    }

    public override void Hide()
    {
        foreach (SpriteText label in scoreLabels)
        {
            label.Hide(true);
        }
    }

    private void Update()
    {
        if ( scoreLabels != null )
        {
            TallyScore();
        }
    }

    private void TallyScore()
    {
        if ( tallyValue != goalValue )
        {
            int dir = 1;

            // is the text going in reverse?
            if ( goalValue < tallyValue )
            {
                dir = -1;
            }

            // At 1000 points per second and a 60 fps frame of about 0.0167 s, the shown value
            // moves about 17 points per frame, so a jump from 500 to 1200 takes about 0.7 s.
            tallyValue += tallySpeed * dir * Time.deltaTime;

            // clamp the scoring speed from going over or under
            if (dir == 1)
            {
                tallyValue = Mathf.Clamp( tallyValue, 0, goalValue );
            }
            else
            {
                // When counting down there is no upper limit to keep, so only the lower bound, the
                // target score, is clamped.
                tallyValue = Mathf.Clamp( tallyValue, goalValue, Mathf.Infinity );
            }

            // update the score
            foreach ( SpriteText label in scoreLabels )
            {
                // The label shows the truncated whole part, so 1234.9 displays as 1234.
                label.Text = ( (int) tallyValue ).ToString();
            }
        }
    }

    public override float GetStarValue( int starIndex )
    {
        switch ( starIndex )
        {
            case 0: return oneStarThreshold;
            case 1: return twoStarThreshold;
            case 2: return threeStarThreshold;
            default: return 0;
        }
    }

    public override string GetFormattedStarValue( int starIndex )
    {
        return FormatValue( GetStarValue( starIndex ) );
    }

    public override int GetStarsAchieved()
    {
        float threshold = goalValue;
        if ( threshold >= threeStarThreshold )
        {
            return 3;
        }
        else if ( threshold >= twoStarThreshold )
        {
            return 2;
        }
        else if ( threshold >= oneStarThreshold )
        {
            return 1;
        }
        return 0;
    }

    public override IEnumerator DoResultsPanelTally( BAG_Results resultsScreen )
    {
        System.DateTime lastTime = System.DateTime.Now;

        // start tallying
        AudioClip tallySound = (AudioClip)ResourceManager.gameplayBundle.RetrieveAsset( "BAG_SFX_UI_Results_ScoreRoll_02" );
        int tallySoundInstance = Managers.Audio.PlaySound( tallySound, true, true );

        float tallyTextValue = 0;
        resultsScreen.SetTallyValue( tallyTextValue.ToString() );
        while ( tallyTextValue < goalValue && !skipTally )
        {
            System.DateTime currentTime = System.DateTime.Now;
            float elapsedTime = (float) currentTime.Subtract( lastTime ).TotalSeconds;
            lastTime = currentTime;

            tallyTextValue += tallySpeed * elapsedTime;
            tallyTextValue = Mathf.Clamp( tallyTextValue, 0f, goalValue );
            resultsScreen.SetTallyValue( FormatValue( tallyTextValue ) );

            if ( tallyTextValue >= oneStarThreshold )
            {
                resultsScreen.AchieveStar( 0 );
            }
            if (tallyTextValue >= twoStarThreshold)
            {
                resultsScreen.AchieveStar( 1 );
            }
            if ( tallyTextValue >= threeStarThreshold )
            {
                resultsScreen.AchieveStar( 2 );
            }

            yield return null;
        }
        if ( goalValue > 0 )
        {
            resultsScreen.SetTallyValue( FormatValue( goalValue ) );
        }
        if ( goalValue >= oneStarThreshold )
        {
            resultsScreen.AchieveStar( 0 );
        }
        if ( goalValue >= twoStarThreshold )
        {
            resultsScreen.AchieveStar( 1 );
        }
        if ( goalValue >= threeStarThreshold )
        {
            resultsScreen.AchieveStar( 2 );
        }

        Managers.Audio.StopSound( tallySoundInstance );
    }

    public override void SkipTally()
    {
        skipTally = true;
    }

    private string FormatValue( float formatValue )
    {
        // Groups digits with the current culture's separator, rounds to a whole number and prints
        // at least two digits; for example, 1234.6 becomes "1,235" under an English culture.
        return string.Format( "{0:0,0}", formatValue );
    }
}
