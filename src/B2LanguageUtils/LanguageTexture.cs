/*
 * Pairs a name with a Texture2D so LanguageManager.GetTexture can find the texture by its name,
 * ignoring case.
 */
using System;
using UnityEngine;

namespace B2LanguageUtils
{
	[Serializable]
	public class LanguageTexture
	{
		public string name;
		public Texture2D texture;
		
		public LanguageTexture()
		{
		}
		
		public LanguageTexture(string pName, Texture2D pTexture)
		{
			this.name = pName;
			this.texture = pTexture;
		}
	}
}
