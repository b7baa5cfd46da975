/*
 * Tests load a level holding only the root and its rig, then check that the LevelManager's theme
 * reaches the shared shader materials. They also check that some of those materials animate each
 * frame from Time.time. Other tests cover LevelObjectEffects giving a block its own named copy of
 * a fog material, MaterialAnimator writing a float or colour each frame, and the vignette's wash
 * and black fades over a fixed number of steps.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Themes on the shader materials, per-frame material animation, fog and the vignette
/// </summary>
public class ThemeTests : GameTest
{
	/// <summary>
	/// LoadStandalone loads a level made only of the level root and its rig, with no robots or
	/// blocks.
	/// </summary>
	static void EmptyLevel()
	{
		LoadStandalone(() => Scenes.Rig(Scenes.LevelRoot()));
	}

	[Fact]
	public void ThemeReachesTheMaterialsAndPulsesEachFrame()
	{
		EmptyLevel();
		ThemeDefinition theme = Find<LevelManager>().Theme;
		ShaderDefinitions shaders = theme.Shaders;
		// Only the red channel of the damage pulse and the green channel of the interact pulse are
		// checked below, and these colours set those channels to 1.
		shaders.DamageColour2 = new Color(1, 0, 0, 1);
		shaders.InteractColour2 = new Color(0, 1, 0, 1);
		// Nine steps let the theme be applied and Time.time move past zero.
		Step(9);

		Assert.Equal(theme.LeftColour, shaders.TPageFogMat.GetColor("_ColorLeft"));
		Assert.Equal(theme.TexturePage, shaders.TPageMat.GetTexture("_MainTex"));
		Assert.Equal(theme.TopColour, shaders.TPageWhite.GetColor("_ColorTop"));
		Assert.Null(shaders.TPageWhite.GetTexture("_MainTex"));
		Assert.Equal(theme.BackGradient2, shaders.BackGradient.GetColor("_ColorBot"));
		Assert.Equal(theme.InteractColour, shaders.InteractiveMaterial.GetColor("_InteractColour"));
		Assert.Equal(theme.VignetteAddPower, shaders.Vignette.GetFloat("_TopGradientPower"));
		Assert.Equal(theme.BackgroundContrast, shaders.BackgroundColourMaterial.GetFloat("_Contrast"));
		Assert.Equal(theme.VignettePower, GameManager.instance.CurrentVignettePower);
		Assert.Equal(theme.VignettePower, GameManager.instance.Vignette.GetComponent<MeshRenderer>().sharedMaterial.GetFloat("_VignettePower"));

		float t = Time.time;
		// The expected values are recomputed from the current time. At t = 1.5, the conveyor
		// offset is -0.5, the damage red is PingPong(1.5, 1) = 0.5 and the interact green is
		// PingPong(1.5, 2) / 2 = 0.75.
		Assert.Equal(1.0f - t, shaders.ConveyorMaterial.GetTextureOffset("_MainTex").x, 4);
		Assert.Equal(Mathf.PingPong(t, 1.0f), shaders.DamageMaterial.GetColor("_Ambient").r, 4);
		Assert.Equal(Mathf.PingPong(t, 2.0f) / 2.0f, shaders.InteractiveMaterial.GetColor("_Ambient").g, 4);
	}

	[Fact]
	public void FogGetsItsOwnMaterialAndAnimatorsWriteEachFrame()
	{
		EmptyLevel();
		ThemeDefinition theme = Find<LevelManager>().Theme;
		LevelObject block = Scenes.Block(Vector3.zero, null);
		MeshRenderer renderer = block.gameObject.AddComponent<MeshRenderer>();
		LevelObjectEffects effects = block.gameObject.AddComponent<LevelObjectEffects>();
		effects.FogEffect = Scenes.Add<FogDefinition>("Fog", null);
		effects.FogEffect.transform.position = new Vector3(0, 3, 0);
		effects.FogEffect.FogBottom = Scenes.Make("FogBottom", null, new Vector3(0, -1, 0)).transform;
		effects.FogEffect.FogMaterial = Scenes.Mat("Fog");

		// The renderer gets a copy of the fog material. _FogTop is the fog's height of 3, and
		// _FogDist is 3 − (−1) = 4 down to FogBottom.
		Assert.True(effects.ApplyEffect(theme));
		Material fog = renderer.sharedMaterial;
		Assert.NotSame(effects.FogEffect.FogMaterial, fog);
		Assert.StartsWith("TP_FOG_", fog.name);
		Assert.Equal(3.0f, fog.GetFloat("_FogTop"));
		Assert.Equal(4.0f, fog.GetFloat("_FogDist"));
		Assert.Equal(theme.RightColour, fog.GetColor("_ColorRight"));
		// A second apply keeps the existing copy instead of making another.
		effects.ApplyEffect(theme);
		Assert.Same(fog, renderer.sharedMaterial);

		MaterialAnimator animator = Scenes.Add<MaterialAnimator>("Glow", null);
		animator.AnimMaterial = Scenes.Mat("Glow");
		animator.Name = "_Glow";
		animator.Value = 0.7f;
		// Each step writes Value to the named float. After Type is switched to colour, the next
		// step writes ColValue instead.
		Step();
		Assert.Equal(0.7f, animator.AnimMaterial.GetFloat("_Glow"));
		animator.Type = MaterialAnimator.ParamType.ParamColour;
		animator.ColValue = new Color(0, 0, 1, 1);
		Step();
		Assert.Equal(1.0f, animator.AnimMaterial.GetColor("_Glow").b);
	}

	[Fact]
	public void VignetteWashesAndFades()
	{
		EmptyLevel();
		VignetteController vignette = GameManager.instance.Vignette;
		Material mat = vignette.GetComponent<MeshRenderer>().sharedMaterial;
		// SetWash shows on the material after the next step.
		vignette.SetWash(1.0f);
		Step();
		Assert.Equal(1.0f, mat.GetFloat("_Wash"));

		// Both fades run together and are linear over 30 steps: 0.5 at 15 steps, finished at 30.
		vignette.FadeFromWash();
		vignette.FadeToBlack();
		Step(15);
		Assert.Equal(0.5f, mat.GetFloat("_Wash"), 3);
		Assert.Equal(0.5f, mat.GetFloat("_Black"), 3);
		Step(15);
		Assert.Equal(0.0f, mat.GetFloat("_Wash"));
		Assert.Equal(1.0f, mat.GetFloat("_Black"));

		// Fading from black also takes 30 steps to reach 0.
		vignette.FadeFromBlack();
		Step(30);
		Assert.Equal(0.0f, mat.GetFloat("_Black"));
	}
}
