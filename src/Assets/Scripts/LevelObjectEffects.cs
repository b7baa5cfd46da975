/*
 * Swaps this renderer's shared material for the theme-prepared fog material instance, returning
 * true only when both a MeshRenderer and a fog material exist.
 */
using UnityEngine;

public class LevelObjectEffects : MonoBehaviour {
	public FogDefinition FogEffect;

	public bool ApplyEffect (ThemeDefinition theme) {
		bool foundEffect = false;
		// Currently only implementing fog
		MeshRenderer ourRenderer = GetComponent<MeshRenderer> ();
		if (ourRenderer != null) {
			if (FogEffect != null && FogEffect.FogMaterial) {
				FogEffect.ApplyFog (theme);
				// Just set the one
				ourRenderer.sharedMaterial = FogEffect.FogMaterialInstance;
				foundEffect = true;
			}
		}
		return foundEffect;
	}
}
