/*
 * Loads a texture from Resources at start and puts it on the sprite when found.
 */
using UnityEngine;

public class PackArtIcon : MonoBehaviour {

	public string artResourcePath;
	public Sprite art;
	
	public void Start() {
		Texture2D tex = (Texture2D)Resources.Load(artResourcePath);
		
		if(tex != null) {
			art.SetTexture(tex);
		}
	}
}
