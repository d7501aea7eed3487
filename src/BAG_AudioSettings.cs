/*
 * Inspector-set component holding music and sound-effect toggles and volume levels.
 */
using UnityEngine;

public class BAG_AudioSettings : MonoBehaviour
{
	public bool musicEnabled = true;
	public bool sfxEnabled = true;
	
	[HideInInspector]
	public float sfxVolume = 1.0f;
	
	[HideInInspector]
	public float musicVolume = 1.0f;
}
