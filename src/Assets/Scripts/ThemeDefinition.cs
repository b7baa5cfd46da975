using UnityEngine;

/// <summary>
/// Applying a theme writes into the shared materials in Shaders. The look persists until another
/// theme is applied.
/// </summary>
public class ThemeDefinition : MonoBehaviour
{
	// Theme Defintion scripted object - this will be populated with the materials and colours for a given level/area of the game

	// Shaders + materials + textures
	public Texture2D TexturePage;					// Texture page for the various meshes in the level
	public Texture2D ConveyorTexture;				// Conveyor Texture for the conveyor UV control offset
	public float VignetteYOffset;					// Vignette Y offset for each theme
	
	public AudioClip ThemeMusic;					// The music for to playback

	public ShaderDefinitions Shaders;				// The shader layout with the materials params and definitions

	public Color TopColour = new Color(0.79607844f,0.77254903f,0.7529412f,1.0f);			// Top face colours - mesh colour
	public Color LeftColour = new Color(0.8392157f,0.8392157f,0.54901963f,1.0f);		// Left face colour
	public Color RightColour = new Color(0.70980394f,0.5882353f,0.5882353f,1.0f);		// Right face colour
	public Color AmbientColour = new Color(0.12941177f,0.09411765f,0.09411765f,1.0f);		// Ambient colour

	public Color InteractColour = new Color(0.78431374f,0.78431374f,0.19607843f,1.00f);	// Interactive Colour

	public Color BackGradient1 = new Color(0.79607844f,0.77254903f,0.7529412f,1.0f);		// Background Gradient Top - this will colour the gradient background
	public Color BackGradient2 = new Color(0.70980394f,0.5882353f,0.5882353f,1.0f);		// Background Gradient Bottom - this will colour the gradient background

	// Vignette
	public Color VignetteColour = new Color(0.0f,0.0f,0.0f,1.0f);		// the Vignette colour
	public float VignettePower = 1.5f;									// The Power/fall off of the Vignette

	public Color VignetteAddColor = new Color(0.6901961f,0.41960785f,0.41960785f,1.0f);	// The Vign. Add Top/Bottom colour
	public float VignetteAddPower = 0.9f;								// Vignette add top/bottom power
	public float VignetteAddTopBottom = 1.0f;							// Power - mix of the add vignette

	// Background Image
	public float BackgroundSaturation = 1.0f;							// Background level saturation
	public float BackgroundContrast = 1.0f;								// Background level contrast







	/// <summary>
	/// Must be called every frame for the conveyor scroll and colour pulses to advance.
	/// </summary>
	public void UpdateTheme()
	{
		// Update the shader timings and animations
		Shaders.UpdateConveyor();
		Shaders.UpdateDamage();
		Shaders.UpdateInteract();
	}


	public void ApplyThemeToShaders()
	{
		// Apply the Colours to the shaders

		SetColoursOnMaterial(Shaders.TPageMat,true);
		// Only the four TPage variants receive TexturePage. TPageWhite and the others keep their
		// own _MainTex.
		SetColoursOnMaterial(Shaders.TPageLightmapMat,true);
		SetColoursOnMaterial(Shaders.TPageFogMat,true);
		SetColoursOnMaterial(Shaders.TPageFogLightmapMat,true);
		SetColoursOnMaterial(Shaders.TPageWhite,false);

		// Only this material is guarded. Vignette, InteractiveMaterial, BackgroundColourMaterial
		// and HUDArrowMaterial must be assigned.
		if(Shaders.BackGradient)
		{
			// requires top and bottom colours
			Shaders.BackGradient.SetColor("_ColorTop",BackGradient1);
			Shaders.BackGradient.SetColor("_ColorBot",BackGradient2);
		}

		// Boss 
		foreach(Material bossMat in Shaders.BossMaterials)
		{
			SetColoursOnMaterial(bossMat,false);
		}

		// Set pieces
		foreach(Material pieceMat in Shaders.SetPieceMaterials)
		{
			SetColoursOnMaterial(pieceMat,false);
		}

		SetColoursOnMaterial(Shaders.RadialLightMaterial,false);
		SetColoursOnMaterial(Shaders.ConveyorMaterial,false);
		
		// _Ambient set here is replaced by UpdateInteract's pulse. Only _InteractColour below
		// persists.
		SetColoursOnMaterial(Shaders.InteractiveMaterial,false);
		// special setting for the interact material as this is special
		Shaders.InteractiveMaterial.SetColor("_InteractColour",InteractColour);
		
		// Conveyor Material
		if(ConveyorTexture)
		{
			// Without a theme texture, the conveyor keeps whatever texture it had before.
			Shaders.ConveyorMaterial.SetTexture("_MainTex",ConveyorTexture);
		}
		
		
		SetColoursOnMaterial(Shaders.GaMaYoMaterial,false);		// GaMaYo might not use this however
		
		
		// Apply Vignette settings
		Shaders.Vignette.SetColor("_VignetteColour", VignetteColour);			// Vignette colour
		Shaders.Vignette.SetFloat("_VignettePower", VignettePower);				// vignette power
		Shaders.Vignette.SetFloat("_YOffset", VignetteYOffset);					// Global Vignette Y offset position
		
		// Vignette Add Top + Bottom
		Shaders.Vignette.SetColor("_AddTopGradient", VignetteAddColor);			// add vignette colour
		Shaders.Vignette.SetFloat("_TopGradientPower", VignetteAddPower);		// Power for the Added top + bottom section
		Shaders.Vignette.SetFloat("_AddTopBottom", VignetteAddTopBottom);		// Add top + Bottom mix ratio
		
		// Background Image
		Shaders.BackgroundColourMaterial.SetFloat("_Saturation", BackgroundSaturation);		// Saturation level
		Shaders.BackgroundColourMaterial.SetFloat("_Contrast", BackgroundContrast);			// Contrast level



		// Hud Arrow 
		Shaders.HUDArrowMaterial.SetColor("_Colour",new Color(1.0f,1.0f,1.0f,0.74509805f));
	



		if(GameManager.instance)
		{
			// GameManager keeps its own copy of the power. ForcedUpdate pushes it at once rather
			// than waiting for the vignette's next update.
			GameManager.instance.CurrentVignettePower = VignettePower;
			
			if(GameManager.instance.Vignette)
			{
				GameManager.instance.Vignette.ForcedUpdate();

			}
		}
		
	}
	
	
	
	public void SetColoursOnMaterial(Material mat, bool updateTexture)
	{
		// A null material is skipped, so optional entries in the lists are allowed.
		if(mat != null)
		{
			mat.SetColor("_ColorTop",TopColour);
			mat.SetColor("_ColorLeft",LeftColour);
			mat.SetColor("_ColorRight",RightColour);
			mat.SetColor("_Ambient",AmbientColour);
			
			if(updateTexture)
			{
				mat.SetTexture("_MainTex",TexturePage);
			}
		}
		
	}
}
