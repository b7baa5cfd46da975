/*
 * Gives each component its own copy of FogMaterial and fills its shader properties from this
 * transform's height, FogBottom, FogColour and a theme's colours and texture. The copy is made on
 * the first call that finds FogMaterial set and is reused after that.
 */
using System;
using UnityEngine;

public class FogDefinition : MonoBehaviour
{

	public Material FogMaterial;
	public Transform FogBottom;
	public Color FogColour = new Color( 0.5f, 0.5f, 0.5f );

	// Non-Serialized
	[NonSerialized]
	public Material FogMaterialInstance;

	/// <summary>
	/// Static, so it counts copies made by all FogDefinition components.
	/// </summary>
	static int FogIndex = 0;

	public void ApplyFog( ThemeDefinition theme )
	{
		// Check if we have instantiated a new material
		if ( FogMaterialInstance == null )
		{
			if ( FogMaterial != null )
			{
				FogMaterialInstance = new Material( FogMaterial );
				FogIndex++;
			}
		}

		// Set fog
		if ( FogMaterialInstance != null )
		{
			// Uses the counter's value at call time, which other components may have raised since
			// this copy was made.
			FogMaterialInstance.name = "TP_FOG_" + FogIndex;

			FogMaterialInstance.SetFloat( "_FogTop", transform.position.y );
			// Fog depth from top to bottom, e.g. top y 10 and bottom y 2 give 8. FogBottom must be
			// assigned.
			FogMaterialInstance.SetFloat( "_FogDist", transform.position.y - FogBottom.position.y );
			FogMaterialInstance.SetColor( "_ColorFog", FogColour );

			// Set theme
			FogMaterialInstance.SetColor( "_ColorTop", theme.TopColour );
			FogMaterialInstance.SetColor( "_ColorLeft", theme.LeftColour );
			FogMaterialInstance.SetColor( "_ColorRight", theme.RightColour );
			FogMaterialInstance.SetColor( "_Ambient", theme.AmbientColour );

			FogMaterialInstance.SetTexture( "_MainTex", theme.TexturePage );
		}
	}
}
