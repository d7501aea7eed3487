/*
 * Drives the display of one shift button: its number label, a row of star sprites switched between
 * earned and unearned states, and a medal with glow shown only when both medals are earned.
 */
using UnityEngine;

public class BAG_ShiftSelectData : MonoBehaviour {
    public SpriteText shiftNumber;

    public PackedSprite[] stars;

    public PackedSprite medal;
    public UIPanel glowPanel;
    public PackedSprite glow;
    public UIPanel newPanel;

    public void SetShiftNumber (string shiftNum) {
        shiftNumber.Text = shiftNum;
    }

    /// <summary>
    /// Stars below starCount get state 0 and the rest state 1; with three stars and starCount 2 the
    /// states are 0, 0, 1.
    /// </summary>
    public void SetStarsEarned(int starCount) {
        for(int i = 0; i < stars.Length; i++) {
            if(i < starCount) {
                stars[i].SetState(0);
            } else {
                stars[i].SetState(1);
            }
        }
    }

    // we now check for medal counts, since we live in fancy ass Bizzaro world
    public void SetMedalsEarned(bool earnedMedal1, bool earnedMedal2) {
        // Buttons built without medal or glow parts skip this.
        if(medal == null || glow == null || glowPanel == null) {
            return;
        }
        
        if(earnedMedal1 && earnedMedal2) {
            medal.Hide(false);
            glowPanel.BringIn();
            glow.Hide(false);
        } else {
            medal.Hide(true);
            glow.Hide(true);
        }
    }
}
