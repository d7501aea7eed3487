/*
 * Holds one localized packed-sprite entry: its display size, the name of a material to look up,
 * and the frame geometry (uvs, offsets, scale). LanguageManager.PackedSprite_Set applies all of
 * these to a SpriteRoot.
 */
using UnityEngine;

namespace B2LanguageUtils
{
	public class LanguagePackedSprite
	{
		public string name;
		public string value;
		public float width;
		public float height;
		public string materialName;
		public Rect uvs;
		public Vector2 bottomRightOffset;
		public Vector2 topLeftOffset;
		public Vector2 scaleFactor;
		
		public LanguagePackedSprite()
		{
		}
		
		public LanguagePackedSprite(string pName, string pValue, float pWidth, float pHeight, string pMaterialName, Rect pUVs, Vector2 pBottomRightOffset, Vector2 pTopLeftOffset, Vector2 pScaleFactor)
		{
			this.name = pName;
			this.value = pValue;
			this.width = pWidth;
			this.height = pHeight;
			this.materialName = pMaterialName;
			this.uvs = pUVs;
			this.bottomRightOffset = pBottomRightOffset;
			this.topLeftOffset = pTopLeftOffset;
			this.scaleFactor = pScaleFactor;
		}
		
		/// <summary>
		/// Copies only the four frame fields into a new SPRITE_FRAME. PackedSprite_Set applies
		/// width, height and materialName to the sprite itself through separate calls.
		/// </summary>
		public SPRITE_FRAME GetSpriteFrame()
		{
			return new SPRITE_FRAME
			{
				bottomRightOffset = this.bottomRightOffset,
				topLeftOffset = this.topLeftOffset,
				scaleFactor = this.scaleFactor,
				uvs = this.uvs
			};
		}
		
		public override string ToString()
		{
			// The offsets and scaleFactor are left out of this text.
			return "LanguagePackedSprite : {name=" + name + "; value=" + value + "; width=" + width + "; height=" + height + "; materialName=" + materialName + "; uvs=" + uvs.ToString() + "}";
		}
	}
}
