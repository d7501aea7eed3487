/*
 * Animates the freezer stage: each frame the fog sprites' texture windows scroll sideways,
 * OpenDoor (run on Start, with a sound) and CloseDoor move the door 20 units right and back left,
 * and row overlays are toggled, with EnableRow hiding an overlay and DisableRow showing it.
 */
using UnityEngine;

public class BAG_StageFreezer : MonoBehaviour 
{
	public GameObject doorGO;
	
	public Sprite[] fogSprites;
	public float[] fogMovementSpeeds;
	/// <summary>
	/// Starting x copied in Awake; fogMovementSpeeds needs an entry for each fog sprite.
	/// </summary>
	private float[] lowerLeftX;
 
	public SimpleSprite[] overlaySprites;

#region unity_callbacks
	// Use this for initialization
	void Awake () 
	{
		lowerLeftX = new float[fogSprites.Length];
		for(int i = 0; i < lowerLeftX.Length; i++)
		{
			lowerLeftX[i] = fogSprites[i].lowerLeftPixel.x;
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		OpenDoor();
	}
	
	// Update is called once per frame
	void Update () 
	{
		UpdateFog();
	}
#endregion	
	
	void UpdateFog()
	{
		for(int i = 0; i < fogSprites.Length; i++)
		{
			lowerLeftX[i] += fogMovementSpeeds[i] * Time.deltaTime;
			// Wraps at twice the pixel width: a 256-pixel sprite resets to 0 once x reaches 512.
			if(lowerLeftX[i] >= fogSprites[i].pixelDimensions.x * 2)
			{
				lowerLeftX[i] = 0;
			}
			fogSprites[i].SetLowerLeftPixel( 
				new Vector2(lowerLeftX[i], fogSprites[i].lowerLeftPixel.y));
		}
	}
	public void OpenDoor()
	{
		AnimatePosition.Do(doorGO, EZAnimation.ANIM_MODE.By, Vector3.right * 20, 
			new EZAnimation.Interpolator(EZAnimation.quadraticIn), 1.0f, 0.1f, null, null);
		Managers.Audio.PlaySound( (AudioClip)ResourceManager.frontendBundle.RetrieveAsset("BAG_SFX_UI_FrontEnd_FreezerDoorOpen_02"));
	}
	
	public void CloseDoor()
	{
		AnimatePosition.Do(doorGO, EZAnimation.ANIM_MODE.By, Vector3.left * 20, 
			new EZAnimation.Interpolator(EZAnimation.quadraticIn), 1.0f, 0.1f, null, null);
	}
	
	public void EnableRow(int pRow)
	{
		overlaySprites[pRow].Hide(true);
	}
	
	public void DisableRow(int pRow)
	{
		overlaySprites[pRow].Hide(false);
	}
	
	/// <summary>
	/// Union of the renderer bounds of all visible overlays; with none visible it returns a default
	/// zero-size Bounds at the origin.
	/// </summary>
	public Bounds GetDisabledRowBounds()
	{
		Bounds b = new Bounds();
		bool b_isSet = false;
		for(int i = 0; i < overlaySprites.Length; i++)
		{
			if(!overlaySprites[i].IsHidden())
			{
				if(!b_isSet)
				{
					b = overlaySprites[i].GetComponent<Renderer>().bounds;
					b_isSet = true;
				}
				else
				{
					b.Encapsulate(overlaySprites[i].GetComponent<Renderer>().bounds);
				}
			}
		}
		return b;
	}
}
