/*
 * Maps a localized sprite name to the name of a texture. LanguageManager.Sprite_Set resolves that
 * name through GetTexture and assigns the texture to a Sprite.
 */
using UnityEngine;

namespace B2LanguageUtils
{
	public class LanguageSprite
	{
		public string name;
		public string value;
		public string texture;
		
		public LanguageSprite()
		{
		}
		
		public LanguageSprite(string pName, string pValue, string pTexture)
		{
			this.name = pName;
			this.value = pValue;
			this.texture = pTexture;
		}
		
		public override string ToString()
		{
			return "LanguageSprite : {name=" + name + "; value=" + value + "; texture=" + texture + "}";
		}
	}
}
