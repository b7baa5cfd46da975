using UnityEngine;

/// <summary>
/// Holds the shared Material assets. Every value written here changes all renderers that use these
/// materials.
/// </summary>
public class ShaderDefinitions : MonoBehaviour
{
	public Material TPageMat;				// TPage Material (with amoungst other information, the textures)
	public Material TPageLightmapMat;		// Second version with lightmaps
	public Material TPageFogMat;			// Third version with fog
	public Material TPageFogLightmapMat;	// Forth version with fog and lightmaps

	public Material TPageWhite;				// Fully lit white material TPages                   (materials are split by render queue + fog etc)
	public Material BackGradient;			// Back ground sky, top and bottom colours to shade it

	public Material Vignette;				// Vignette material to control Vignette Colour + fall off

	public Material RadialLightMaterial;	// Light source element shader (for light emanting from the back)

	public Material InteractiveMaterial;	// Shader for interactive objects
	public Color InteractColour1;			// Colour for the pulsing lerp
	public Color InteractColour2;			// Colour for the pulsing lerp
	public float InteractPulseSpeed = 2.0f;	// pulse speed for the colours

	public Material BackgroundColourMaterial;	// Background image + color mapping (saturation + contrast controls)

	public Material ConveyorMaterial;		// Material whose UV's are moved
	public float ConveyorSpeed = -1.0f;		// override for the speed and direction

	public Material GaMaYoMaterial;			// Ga Ma YO shader for the information card (this is a lit shader really)

	public Material DamageMaterial;			// The Ambient colour shifts only in the shader
	public Color DamageColour1;				// Colour for the pulsing lerp
	public Color DamageColour2;				// Colour for the pulsing lerp
	public float DamagePulseSpeed = 1.0f;	// pulse speed for the colours

	public Material HUDArrowMaterial;		// Semi Trasparant Arrow shader to highlight to the HUD

	public Material[] BossMaterials;		// Additional Materials for the Boss theme colours
	
	public Material[] SetPieceMaterials;	// Additional Materials for the Set Pieces




	private Vector2 ConveyorOffset = Vector2.zero;

	public void UpdateConveyor()
	{
		// Update the UV offsets
		ConveyorOffset.x += ConveyorSpeed * Time.deltaTime;

		// Any rollover
		if(ConveyorOffset.x >= 1.0f)
		{
			// Keeps the offset in [0,1): 0.98 + 0.05 = 1.03 becomes 0.03. Only one wrap happens
			// per frame, so a step of speed * deltaTime must stay under 1.
			ConveyorOffset.x -= 1.0f;
		}
		else if(ConveyorOffset.x < 0.0f)
		{
			ConveyorOffset.x += 1.0f;
		}

		// ConveyorMaterial must be assigned. Unlike the pulse methods, there is no null check
		// here.
		ConveyorMaterial.SetTextureOffset("_MainTex",ConveyorOffset);
	}

	public void UpdateDamage()
	{
		if(DamageMaterial) 
		{
			// Lerp between the colours
			float pingpong = Mathf.PingPong(Time.time, DamagePulseSpeed) / DamagePulseSpeed;
			DamageMaterial.SetColor("_Ambient", Color.Lerp(DamageColour1, DamageColour2, pingpong));
		}
	}

	public void UpdateInteract()
	{
		if(InteractiveMaterial) 
		{
			// Lerp between the colours
			float pingpong = Mathf.PingPong(Time.time, InteractPulseSpeed) / InteractPulseSpeed;
			InteractiveMaterial.SetColor("_Ambient", Color.Lerp(InteractColour1, InteractColour2, pingpong));
		}
	}
}
