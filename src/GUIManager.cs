/*
 * Drives three full-screen colour overlays (a fade layer, a panel layer and a popup layer), spawns
 * floating text effects and plays the UI click sounds. Each overlay has a start colour, a target
 * colour, a duration and a timer. The Set methods snap the colour and zero the duration. The Show,
 * Hide, FadeIn and FadeOut coroutines only store a new fade and then wait, leaving the
 * frame-by-frame blending to Update. An overlay's collider is switched on for a non-clear target
 * and off for a clear one, and its renderer is hidden while its colour is clear.
 */
using UnityEngine;
using System.Collections;

public class GUIManager : MonoBehaviour {

	public GameObject fadeOverlayPrefab;
	
	public Material spriteMaterial;
	public Material textureMaterial;

	private SimpleSprite fadeOverlay;
	private SimpleSprite panelOverlay;	
	private SimpleSprite popupOverlay;
	private bool popupOverlayActive;
	private bool popupOverlayQueued;
	private float popupOverlayQueuedDuration;
	private Color popupOverlayQueuedColor;
	
	private GameObject anchorGO;
	
	/// <summary>
	/// These four fields hold the fade layer's fade, and the panel and popup layers have the same
	/// four below. A duration of 0 means no fade is running, so Update just holds the target
	/// colour.
	/// </summary>
	private Color fadeOverlayStartColor;
	private Color fadeOverlayTargetColor;
	private float fadeOverlayFadeDuration;
	private float fadeOverlayFadeTimer;
	
	private Color panelOverlayStartColor;
	private Color panelOverlayTargetColor;
	private float panelOverlayFadeDuration;
	private float panelOverlayFadeTimer;

	private Color popupOverlayStartColor;
	private Color popupOverlayTargetColor;
	private float popupOverlayFadeDuration;
	private float popupOverlayFadeTimer;

	/// <summary>
	/// This field is static, so every GUIManager shares it. It starts at DateTime's default, so the
	/// first Update measures a huge elapsed time and any fade running then finishes on the next
	/// frame.
	/// </summary>
	private static System.DateTime prevTime;


	// Use this for initialization
	void Awake() {
		// All three overlays are copies of one prefab. The fade layer keeps the prefab's position,
		// while the panel and popup layers are moved to z -14 and -19.
		GameObject fadeOverlayGO = Instantiate(fadeOverlayPrefab) as GameObject;
		fadeOverlayGO.name = "Fade_Overlay";
		fadeOverlayGO.transform.parent = transform;
		fadeOverlay = fadeOverlayGO.GetComponent<SimpleSprite>();
		fadeOverlay.renderer.material = spriteMaterial;

		GameObject panelOverlayGO = Instantiate(fadeOverlayPrefab) as GameObject;
		panelOverlayGO.name = "Panel_Overlay";
		panelOverlayGO.transform.parent = transform;
		panelOverlayGO.transform.position = new Vector3(0, 0, -14);
		panelOverlay = panelOverlayGO.GetComponent<SimpleSprite>();
		panelOverlay.renderer.material = spriteMaterial;

		GameObject popupOverlayGO = Instantiate(fadeOverlayPrefab) as GameObject;
		popupOverlayGO.name = "Popup_Overlay";
		popupOverlayGO.transform.parent = transform;
		popupOverlayGO.transform.position = new Vector3(0, 0, -19);
		popupOverlay = popupOverlayGO.GetComponent<SimpleSprite>();
		// The popup layer gets its own copy of the material, so changes to it do not reach the
		// material shared by the fade and panel layers.
		popupOverlay.renderer.material = new Material(spriteMaterial);

		anchorGO = Instantiate(Settings.Gui.anchorPrefab) as GameObject;
		anchorGO.transform.parent = transform;
		
		// The fade layer starts opaque black, so the first scene stays hidden until something
		// fades it in.
		SetFadeOverlay(Color.black);
	}
	
	void Start() {
		SetPanelOverlay(Color.clear);
		SetPopupOverlay(Color.clear);

		EZScreenPlacement[] placements = anchorGO.GetComponentsInChildren<EZScreenPlacement>();
		for(int i = 0; i < placements.Length; i++) {
			placements[i].SetCamera();
		}
	}
	
	/// <summary>
	/// After a scene load the panel and popup layers are reset to clear, but the fade layer is left
	/// alone, so a fade to black begun before the load still covers the new scene.
	/// </summary>
	void OnLevelWasLoaded() {
		SetPanelOverlay(Color.clear);
		SetPopupOverlay(Color.clear);
	}
	
	// Update is called once per frame
	void Update () {
		// Elapsed time comes from the wall clock rather than Time.deltaTime, so fades keep running
		// while Time.timeScale is 0, as GameManager.PauseGame sets it.
		float elapsed = (float)System.DateTime.Now.Subtract(prevTime).TotalSeconds;
		prevTime = System.DateTime.Now;

		UpdateFadeOverlay(elapsed);
		UpdatePanelOverlay(elapsed);
		UpdatePopupOverlay(elapsed);
	}

	void UpdateFadeOverlay(float elapsedTime) {
		Color currentColor = fadeOverlay.Color;
		// Example: in a 0.5 s fade, a timer of 0.25 s gives t = 0.5, a colour halfway between
		// start and target. The timer advances after the colour is applied, so the first frame
		// shows the start colour; once the timer reaches the duration, the else branch pins the
		// target.
		if(fadeOverlayFadeTimer < fadeOverlayFadeDuration && fadeOverlayFadeDuration > 0) {
			currentColor = Color.Lerp(fadeOverlayStartColor, fadeOverlayTargetColor, fadeOverlayFadeTimer / fadeOverlayFadeDuration);
			fadeOverlay.SetColor(currentColor);
			
			fadeOverlayFadeTimer += elapsedTime;
		} else {
			fadeOverlay.SetColor(fadeOverlayTargetColor);
		}
		
		// The renderer is hidden only when the colour matches Color.clear in all four channels.
		if(currentColor == Color.clear) {
			fadeOverlay.renderer.enabled = false;
		} else {
			fadeOverlay.renderer.enabled = true;
		}
	}

	/// <summary>
	/// Snaps the layer to a colour with no animation. Zeroing the duration also cancels any fade in
	/// progress, which Update would otherwise keep blending.
	/// </summary>
	public void SetFadeOverlay(Color color) {
		fadeOverlayStartColor = fadeOverlay.Color;
		fadeOverlayTargetColor = color;
		fadeOverlayFadeDuration = 0;
		fadeOverlayFadeTimer = 0;
		
		fadeOverlay.SetColor(color);
		
		if(color == Color.clear) {
			fadeOverlay.collider.enabled = false;
		} else {
			fadeOverlay.collider.enabled = true;
		}
	}

	/// <summary>
	/// This only stores the fade, and Update does the blending. The collider goes on at once,
	/// before the overlay is visible, and yielding on this coroutine lets a caller wait out the
	/// fade's length.
	/// </summary>
	public IEnumerator FadeOut(float duration, Color targetColor) {
		fadeOverlayStartColor = fadeOverlay.Color;
		fadeOverlayTargetColor = targetColor;
		fadeOverlayFadeDuration = duration;
		fadeOverlayFadeTimer = 0;
		fadeOverlay.collider.enabled = true;
		
		yield return new WaitForSeconds(duration);
	}

	/// <summary>
	/// Fades from the colour shown now to clear. The collider turns off at the start of the fade,
	/// not at its end.
	/// </summary>
	public IEnumerator FadeIn(float duration) {
		fadeOverlayStartColor = fadeOverlay.Color;
		fadeOverlayTargetColor = Color.clear;
		fadeOverlayFadeDuration = duration;
		fadeOverlayFadeTimer = 0;
		fadeOverlay.collider.enabled = false;
		
		yield return new WaitForSeconds(duration);
	}

    public void FadeToBlack(EZAnimation.CompletionDelegate pCompleted)
    {
        // Makes sure the overlay object, its renderer and its collider are on before either tween
        // starts, even if the layer had been cleared or deactivated.
        fadeOverlay.gameObject.SetActiveRecursively(true);
        fadeOverlay.renderer.enabled = true;
        fadeOverlay.collider.enabled = true;
        // Update runs the same half-second fade to black; the EZ GUI tween calls pCompleted at its end.
        fadeOverlayStartColor = fadeOverlay.Color;
        fadeOverlayTargetColor = Color.black;
        fadeOverlayFadeDuration = 0.5f;
        fadeOverlayFadeTimer = 0;
        FadeSprite.Do(fadeOverlay, EZAnimation.ANIM_MODE.By, new Color(0,0,0,0), Color.black, EZAnimation.linear, 0.5f, 0, null, pCompleted);
    }

	void UpdatePanelOverlay(float elapsedTime) {
		Color currentColor = panelOverlay.Color;
		if(panelOverlayFadeTimer < panelOverlayFadeDuration && panelOverlayFadeDuration > 0) {
			currentColor = Color.Lerp(panelOverlayStartColor, panelOverlayTargetColor, panelOverlayFadeTimer / panelOverlayFadeDuration);
			panelOverlay.SetColor(currentColor);
			
			panelOverlayFadeTimer += elapsedTime;
		} else if(currentColor != panelOverlayTargetColor){
			panelOverlay.SetColor(panelOverlayTargetColor);
		}

		if(currentColor == Color.clear) {
			panelOverlay.renderer.enabled = false;
		} else {
			panelOverlay.renderer.enabled = true;
		}
	}
	
	public void SetPanelOverlay(Color color) {
		panelOverlayStartColor = panelOverlay.Color;
		panelOverlayTargetColor = color;
		panelOverlayFadeDuration = 0;
		panelOverlayFadeTimer = 0;
		
		panelOverlay.SetColor(color);
		
		if(color == Color.clear) {
			panelOverlay.collider.enabled = false;
		} else {
			panelOverlay.collider.enabled = true;
		}
	}

	public IEnumerator ShowPanelOverlay(float duration, Color targetColor) {
		panelOverlayStartColor = panelOverlay.Color;
		panelOverlayTargetColor = targetColor;
		panelOverlayFadeDuration = duration;
		panelOverlayFadeTimer = 0;
		panelOverlay.collider.enabled = true;
		
		yield return new WaitForSeconds(duration);
	}
	
	public IEnumerator HidePanelOverlay(float duration) {
		panelOverlayStartColor = panelOverlay.Color;
		panelOverlayTargetColor = Color.clear;
		panelOverlayFadeDuration = duration;
		panelOverlayFadeTimer = 0;
		panelOverlay.collider.enabled = false;
		
		yield return new WaitForSeconds(duration);
	}
	
	void UpdatePopupOverlay(float elapsedTime) {
		Color currentColor = popupOverlay.Color;
		if(popupOverlayFadeTimer < popupOverlayFadeDuration && popupOverlayFadeDuration > 0) {
			currentColor = Color.Lerp(popupOverlayStartColor, popupOverlayTargetColor, popupOverlayFadeTimer / popupOverlayFadeDuration);
			popupOverlay.SetColor(currentColor);
			
			popupOverlayFadeTimer += elapsedTime;
		} else if(currentColor != popupOverlayTargetColor){
			popupOverlay.SetColor(popupOverlayTargetColor);
		}

		if(currentColor == Color.clear) {
			popupOverlay.renderer.enabled = false;
		} else {
			popupOverlay.renderer.enabled = true;
		}
	}
	
	public void SetPopupOverlay(Color color) {
		popupOverlayStartColor = popupOverlay.Color;
		popupOverlayTargetColor = color;
		popupOverlayFadeDuration = 0;
		popupOverlayFadeTimer = 0;

		popupOverlay.SetColor(color);
		
		if(color == Color.clear) {
			popupOverlay.collider.enabled = false;
		} else {
			popupOverlay.collider.enabled = true;
		}
	}
	
	public IEnumerator ShowPopupOverlay(float duration, Color toColor) {
		popupOverlayStartColor = popupOverlay.Color;
		popupOverlayTargetColor = toColor;
		popupOverlayFadeDuration = duration;
		popupOverlayFadeTimer = 0;
		popupOverlay.collider.enabled = true;
		
		yield return new WaitForSeconds(duration);
	}
	
	public IEnumerator HidePopupOverlay(float duration) {
		popupOverlayStartColor = popupOverlay.Color;
		popupOverlayTargetColor = Color.clear;
		popupOverlayFadeDuration = duration;
		popupOverlayFadeTimer = 0;
		popupOverlay.collider.enabled = false;

		yield return new WaitForSeconds(duration);
	}

	/// <summary>
	/// Shorthand for a centred PopIn that doesn't move, ends at scale 1 and lasts 1. Its arguments
	/// come in a different order from the full overload.
	/// </summary>
	public BAG_TextEffect CreateTextVFX(Vector3 position, string text, Color textColor, float delay) {
		return CreateTextVFX(TextEffect.PopIn, textColor, text, position, Vector3.zero, delay, 1, 1, SpriteText.Anchor_Pos.Middle_Center);
	}
	
	public BAG_TextEffect CreateTextVFX(TextEffect effectToPlay, Color textColor, string text, Vector3 position, Vector3 moveBy, float delay, float endScale, float duration, SpriteText.Anchor_Pos anchor) {
		GameObject vfxGO = Instantiate(Settings.Gameplay.textEffectPrefab, position, Quaternion.identity) as GameObject;
		BAG_TextEffect textEffect = vfxGO.GetComponent<BAG_TextEffect>();
		
		// Only x is clamped, to the band from 10% to 90% of the main camera's viewport width. For
		// example, if that band spans world x -4 to 4, a request at x 9 is drawn at 4. The object
		// itself was spawned at the unclamped position.
		position.x = Mathf.Clamp(position.x, Camera.main.ViewportToWorldPoint(Vector3.one * 0.1f).x, Camera.main.ViewportToWorldPoint(Vector3.one * 0.9f).x);
		
		textEffect.SetTextColor(textColor);
		textEffect.effectToPlay = effectToPlay;
		textEffect.PlaySelectedEffect(text, position, moveBy, delay, endScale, duration, true, anchor);
		
		return textEffect;
	}
	
	public void PlayForwardButtonPress() {
        // The clip is looked up by name in the common bundle and cast on every press.
        Managers.Audio.PlaySound((AudioClip)ResourceManager.commonBundle.RetrieveAsset("BAG_SFX_UI_General_Click_02"));
    }
	
	public void PlayBackwardButtonPress() {
        Managers.Audio.PlaySound((AudioClip)ResourceManager.commonBundle.RetrieveAsset("BAG_SFX_UI_General_Click_Back_02"));
    }
}
