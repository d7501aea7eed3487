using System.Collections;
using UnityEngine;

/// <summary>
/// Keeps a renderer glowing in glowColor, pulsing as BAG_Grocery's glow effect does, and gives the
/// renderer its own material back when removed.
/// </summary>
public class BAG_ObjectGlow : MonoBehaviour
{
	public Color glowColor = Color.white;

	private Renderer glowingRenderer = null;
	private Material originalMaterial = null;

	/// <summary>
	/// Starts the glow on the renderer. A second glow on the same renderer keeps the first one's
	/// original material, so the material given back is always the renderer's own.
	/// </summary>
	public void SetGlowingObj(Renderer pRenderer)
	{
		glowingRenderer = pRenderer;
		BAG_ObjectGlow other = OtherGlow();
		originalMaterial = other != null ? other.originalMaterial : pRenderer.material;

		Material glowMaterial = new Material(Settings.Gameplay.glowEffectMaterial);
		glowMaterial.mainTexture = originalMaterial.mainTexture;
		glowMaterial.SetColor("_Color", glowColor);
		glowingRenderer.material = glowMaterial;
		StartCoroutine(Pulse(glowMaterial));
	}

	private IEnumerator Pulse(Material pMaterial)
	{
		float blinkDurationHalf = 0.25f;
		while (true)
		{
			FadeMaterial.Do(pMaterial, EZAnimation.ANIM_MODE.FromTo, glowColor, Color.black, new EZAnimation.Interpolator(EZAnimation.linear), blinkDurationHalf, 0f, null, null);
			FadeMaterial.Do(pMaterial, EZAnimation.ANIM_MODE.FromTo, Color.black, glowColor, new EZAnimation.Interpolator(EZAnimation.linear), blinkDurationHalf, blinkDurationHalf, null, null);
			yield return new WaitForSeconds(blinkDurationHalf * 2);
		}
	}

	void OnDestroy()
	{
		if (glowingRenderer == null)
		{
			return;
		}

		// Another glow still on this renderer keeps it glowing.
		if (OtherGlow() == null)
		{
			glowingRenderer.material = originalMaterial;
		}
	}

	/// <summary>
	/// Another glow of this object on the same renderer, or null.
	/// </summary>
	private BAG_ObjectGlow OtherGlow()
	{
		foreach (BAG_ObjectGlow other in GetComponents<BAG_ObjectGlow>())
		{
			if (other != this && other.glowingRenderer == glowingRenderer)
			{
				return other;
			}
		}
		return null;
	}
}
