/*
 * Implementers expose one parameterless Refresh method, with no return value.
 */
using UnityEngine;

public interface ILanguageRuntimeAsset
{
	void Refresh();
}
