using UnityEngine;

/// <summary>
/// Small helpers shared by the game's scripts.
/// </summary>
public static class Util
{
	/// <summary>
	/// Writes a debug line.
	/// </summary>
	public static void Log(string pMessage)
	{
		Debug.Log(pMessage);
	}

	/// <summary>
	/// Puts the object and every descendant on the named layer.
	/// </summary>
	public static void SetLayerRecursively(GameObject xObject, string xLayerName)
	{
		SetLayerRecursively(xObject, LayerMask.NameToLayer(xLayerName));
	}

	/// <summary>
	/// Puts the object and every descendant on the layer.
	/// </summary>
	public static void SetLayerRecursively(GameObject xObject, int xLayer)
	{
		xObject.layer = xLayer;
		foreach (Transform child in xObject.transform)
		{
			SetLayerRecursively(child.gameObject, xLayer);
		}
	}

	/// <summary>
	/// Destroys every descendant of the object; the caller destroys the object itself.
	/// </summary>
	public static void DestroyObjectRecursively(GameObject xObject)
	{
		foreach (Transform child in xObject.transform)
		{
			DestroyObjectRecursively(child.gameObject);
			Object.Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Formats seconds as minutes and seconds, "M:SS".
	/// </summary>
	public static string FormatMinSec(float xSeconds)
	{
		System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(xSeconds);
		return string.Format("{0:D1}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
	}
}
