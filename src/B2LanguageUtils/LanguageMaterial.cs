/*
 * Pairs a name with a Unity Material so LanguageManager.GetMaterial can find the material by its
 * name, ignoring case.
 */
using System;
using UnityEngine;

namespace B2LanguageUtils
{
	[Serializable]
	public class LanguageMaterial
	{	
		public string name;
		public Material material;
		
		public LanguageMaterial()
		{
		}
		
		public LanguageMaterial(string pName, Material pMaterial)
		{
			this.name = pName;
			this.material = pMaterial;
		}
	}
}
