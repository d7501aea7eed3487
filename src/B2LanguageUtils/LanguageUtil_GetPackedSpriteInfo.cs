/*
 * A one-shot component. On Start it reads the SpriteRoot on the same GameObject, logs the sprite's
 * size and frame data as XML-style element fragments, and then removes itself.
 */
using UnityEngine;

namespace B2LanguageUtils
{
	public class LanguageUtil_GetPackedSpriteInfo : MonoBehaviour
	{
		public void Start()
		{
			string t = string.Empty;
			
			SpriteRoot s = this.gameObject.GetComponent<SpriteRoot>();
			if (s != null)
			{
				// The element names match LanguagePackedSprite's field names; uvs is written as x,
				// y, width and height children.
				t = "<width>" + s.width + "</width>"
				  + "<height>" + s.height + "</height>"
				 + "<uvs><x>" + s.frameInfo.uvs.x + "</x><y>" + s.frameInfo.uvs.y + "</y><width>" + s.frameInfo.uvs.width + "</width><height>" + s.frameInfo.uvs.height + "</height></uvs>"
				 + "<bottomRightOffset><x>" + s.frameInfo.bottomRightOffset.x + "</x><y>" + s.frameInfo.bottomRightOffset.y + "</y></bottomRightOffset>"
				 + "<topLeftOffset><x>" + s.frameInfo.topLeftOffset.x + "</x><y>" + s.frameInfo.topLeftOffset.y + "</y></topLeftOffset>"
				 + "<scaleFactor><x>" + s.frameInfo.scaleFactor.x + "</x><y>" + s.frameInfo.scaleFactor.y + "</y></scaleFactor>";
				
				Util.Log(t);
			}
			
			// Runs whether or not a SpriteRoot was found, and removes only this component, not the
			// GameObject.
			DestroyObject(this);
		}
	}
}
