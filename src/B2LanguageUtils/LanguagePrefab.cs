/*
 * Holds the font, material and texture tables that LanguageManager searches. Init caches each
 * array's length and initializes every font; until Init runs the counts are zero, so lookups find
 * nothing.
 */
using UnityEngine;

namespace B2LanguageUtils
{
	public class LanguagePrefab : MonoBehaviour
	{
		public LanguageFont[] fonts;
		public LanguageMaterial[] materials;
		public LanguageTexture[] textures;
		
		public int fontsCount;
		public int materialsCount;
		public int texturesCount;
		
		public void Init()
		{
			fontsCount = fonts.Length;
			materialsCount = materials.Length;
			texturesCount = textures.Length;
			
			for (int i = 0; i < fontsCount; i++)
			{
				fonts[i].Init();
			}
		}
	}
}
