/*
 * Drives the silver and gold medal display for a shift with exactly two goals: the first is shown
 * as silver and the second as gold. Setup builds the icons and goal descriptions and snaps
 * everything to the starting state without animation. ShowMedals then animates only the medals
 * gained between a start and an end snapshot. Gold stays locked until silver or gold is earned,
 * and goldMedalUnlocked lets the gold path skip an unlock that has already happened. Setup must
 * run first, because the show helpers use the icons it creates.
 */
using UnityEngine;
using System.Collections;

public class BAG_MedalsUI : MonoBehaviour {
	public PackedSprite silverMedal;
	public Transform silverMedalIconPosition;
	public PackedSprite silverMedalOutline;
	public UIPanel silverMedalGlowPanel;
	
	public PackedSprite goldMedal;
	public Transform goldMedalIconPosition;
	public PackedSprite goldMedalOutline;
	public UIPanel goldMedalGlowPanel;
	
	public UIPanel goldenLockPanel;
	public SpriteText goldUnlockLabel;
	
	/// <summary>
	/// The object returned when the gold goal's first visual element is displayed. It stays null if
	/// that goal has no visual elements, and every use checks for that.
	/// </summary>
	private GameObject goldMedalDesc;
	
	private PackedSprite silverMedalIcon;
	private PackedSprite goldMedalIcon;
	
	/// <summary>
	/// Set by UnlockGoldMedal and cleared by LockGoldMedal; ShowMedals reads it to avoid a second
	/// unlock.
	/// </summary>
	private bool goldMedalUnlocked;
	
	public void Setup(ShiftData startShiftData) {
		// Any goal count other than two leaves the component untouched, and the show helpers then
		// have no icons to work on.
		BAG_Goal[] medals = Managers.Game.currentShift.goals;
		if (medals.Length == 2) {
			if (medals[0].visualElements.Length > 0) {
				// Each goal's first visual element is drawn against its outline. Only the gold
				// one's object is kept, for later lock and unlock scaling.
				medals[0].visualElements[0].DisplayElement(silverMedalOutline.gameObject, transform.localScale);
			}
			if (medals[1].visualElements.Length > 0) {
				goldMedalDesc = medals[1].visualElements[0].DisplayElement(goldMedalOutline.gameObject, transform.localScale);
			}
			
			GameObject silverIconGO = Instantiate(medals[0].GetMedalIcon(), silverMedalIconPosition.position, Quaternion.identity) as GameObject;
			silverIconGO.transform.parent = silverMedalIconPosition;
			silverMedalIcon = silverIconGO.GetComponent<PackedSprite>();
			silverMedalIcon.SetSize(1.44f, 1.47f);
			
			GameObject goldIconGO = Instantiate(medals[1].GetMedalIcon(), goldMedalIconPosition.position, Quaternion.identity) as GameObject;
			goldIconGO.transform.parent = goldMedalIconPosition;
			goldMedalIcon = goldIconGO.GetComponent<PackedSprite>();
			goldMedalIcon.SetSize(1.44f, 1.47f);
			goldMedalIcon.SetState(1);
			// Aligns the two goal texts and the unlock label to the rightmost x among them,
			// keeping their y and z. For example, x values 2.0, 3.5 and 2.8 all become 3.5.
			if (medals[0].visualElements.Length > 0 && medals[1].visualElements.Length > 0) {
				Vector3 rightPos = goldUnlockLabel.transform.position;
				if (medals[0].visualElements[0].textElement.transform.position.x > rightPos.x) {
					rightPos = medals[0].visualElements[0].textElement.transform.position;
				}
				if (medals[1].visualElements[0].textElement.transform.position.x > rightPos.x) {
					rightPos = medals[1].visualElements[0].textElement.transform.position;
				}
				
				Vector3 textPos = medals[0].visualElements[0].textElement.transform.position;
				textPos.x = rightPos.x;
				medals[0].visualElements[0].textElement.transform.position = textPos;
				
				textPos = medals[1].visualElements[0].textElement.transform.position;
				textPos.x = rightPos.x;
				medals[1].visualElements[0].textElement.transform.position = textPos;
				
				textPos = goldUnlockLabel.transform.position;
				textPos.x = rightPos.x;
				goldUnlockLabel.transform.position = textPos;
			}
			
			// Start state without animation: silver shows only if already earned; gold is unlocked
			// once either medal was earned and locked otherwise; gold shows only if earned.
			ShowSilverMedal(startShiftData.earnedSilverMedal, false);
			if (startShiftData.earnedSilverMedal == true || startShiftData.earnedGoldMedal == true) {
				UnlockGoldMedal(false);
			}
			else if (startShiftData.earnedSilverMedal == false && startShiftData.earnedGoldMedal == false) {
				LockGoldMedal();
			}
			ShowGoldMedal(startShiftData.earnedGoldMedal, false);
		}
	}
	
	/// <summary>
	/// Animates just what changed from startShiftData to endShiftData, pausing 1 second after each
	/// step. Going from no medals to both runs silver, unlock and gold, 3 seconds in all. The gold
	/// block skips its unlock because the silver block has already set goldMedalUnlocked.
	/// </summary>
	public IEnumerator ShowMedals(ShiftData startShiftData, ShiftData endShiftData) {
		if (startShiftData.earnedSilverMedal == false && endShiftData.earnedSilverMedal == true) {
			ShowSilverMedal(true, true);
			yield return new WaitForSeconds(1f);
			
			if (startShiftData.earnedGoldMedal == false) {
				UnlockGoldMedal(true);
				yield return new WaitForSeconds(1f);
			}
		}
		
		if (startShiftData.earnedGoldMedal == false && endShiftData.earnedGoldMedal == true) {
			if (goldMedalUnlocked == false) {
				UnlockGoldMedal(true);
				yield return new WaitForSeconds(1f);
			}
			
			ShowGoldMedal(true, true);
			yield return new WaitForSeconds(1f);
		}
	}
	
	private void ShowSilverMedal(bool show, bool animatedTransition) {
		// Hide takes the opposite flag, so the icon is visible exactly when show is true.
		silverMedalIcon.Hide(!show);
		
		if (show == true) {
			if (animatedTransition == true) {
				silverMedalGlowPanel.gameObject.SetActiveRecursively(true);
				silverMedalGlowPanel.BringIn();
				
				// Scales up from zero with a spring so the medal pops in. The glow panel is active
				// only on this animated path.
				AnimateScale.Do(silverMedal.gameObject, EZAnimation.ANIM_MODE.By, Vector3.zero, Vector3.one, EZAnimation.spring, 0.2f, 0.5f, null, null);
				
				Managers.Audio.PlaySound(ResourceManager.gameplayBundle.RetrieveAsset("BAG_SFX_UI_Results_Medal_02") as AudioClip);
			}
			else {
				// The instant paths set the final scale directly: full size when shown, zero when
				// hidden, with the glow off either way.
				silverMedal.transform.localScale = Vector3.one;
				silverMedalGlowPanel.gameObject.SetActiveRecursively(false);
			}
		}
		else {
			silverMedal.transform.localScale = Vector3.zero;
			silverMedalGlowPanel.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Mirrors ShowSilverMedal for the gold icon, medal and glow, with its own sound.
	/// </summary>
	private void ShowGoldMedal(bool show, bool animatedTransition) {
		goldMedalIcon.Hide(!show);
		
		if (show == true) {
			if (animatedTransition == true) {
				goldMedalGlowPanel.gameObject.SetActiveRecursively(true);
				goldMedalGlowPanel.BringIn();
				
				AnimateScale.Do(goldMedal.gameObject, EZAnimation.ANIM_MODE.By, Vector3.zero, Vector3.one, EZAnimation.spring, 0.2f, 0.5f, null, null);
				
				Managers.Audio.PlaySound(ResourceManager.gameplayBundle.RetrieveAsset("BAG_SFX_UI_Results_Medal_03") as AudioClip);
			}
			else {
				goldMedal.transform.localScale = Vector3.one;
				goldMedalGlowPanel.gameObject.SetActiveRecursively(false);
			}
		}
		else {
			goldMedal.transform.localScale = Vector3.zero;
			goldMedalGlowPanel.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// The animated unlock dismisses the lock panel, springs the outline up from zero, shrinks the
	/// unlock label away and grows the description. The instant path only zeroes the lock panel and
	/// label and restores the description, and leaves the outline's scale as it is.
	/// </summary>
	private void UnlockGoldMedal(bool animatedTransition) {
		goldMedalUnlocked = true;
		
		if (animatedTransition == true) {
			goldenLockPanel.Dismiss();
			
			AnimateScale.Do(goldMedalOutline.gameObject, EZAnimation.ANIM_MODE.By, Vector3.zero, Vector3.one, EZAnimation.spring, 0.3f, 0.7f, null, null);
			AnimateScale.Do(goldUnlockLabel.gameObject, EZAnimation.ANIM_MODE.To, Vector3.zero, EZAnimation.circOut, 0.3f, 0.7f, null, null);
			if (goldMedalDesc != null) {
				AnimateScale.Do(goldMedalDesc.gameObject, EZAnimation.ANIM_MODE.By, Vector3.zero, Vector3.one, EZAnimation.circOut, 0.3f, 0.8f, null, null);
			}
			
			Managers.Audio.PlaySound(ResourceManager.gameplayBundle.RetrieveAsset("BAG_SFX_UI_Results_Medal_Unlock_01") as AudioClip);
		}
		else {
			goldenLockPanel.transform.localScale = Vector3.zero;
			goldUnlockLabel.transform.localScale = Vector3.zero;
			if (goldMedalDesc != null) {
				goldMedalDesc.transform.localScale = Vector3.one;
			}
		}
	}
	
	/// <summary>
	/// Hides every gold element by setting zero scale, the scale the animated unlock grows the
	/// outline and description back from. The lock panel and unlock label are not touched.
	/// </summary>
	private void LockGoldMedal() {
		goldMedalUnlocked = false;
		
		goldMedal.transform.localScale = Vector3.zero;
		goldMedalOutline.transform.localScale = Vector3.zero;
		goldMedalGlowPanel.transform.localScale = Vector3.zero;
		if (goldMedalDesc != null) {
			goldMedalDesc.transform.localScale = Vector3.zero;
		}
	}
}
