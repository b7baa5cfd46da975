using UnityEngine;

/// <summary>
/// Vignette controller.
/// Sits on the vignette mesh (a child of the GameManager camera rig) and drives its material:
/// the wash (1 = washed out) and the fade to and from black
/// </summary>
public class VignetteController : MonoBehaviour
{
	public float FadeTime = 1.0f;	// Time in seconds for a fade (GameManager loads the next level 1s after a fade to black)

	private float Wash;				// Current wash amount
	private float WashTarget;		// Where the wash is heading
	private float Black;			// Current black amount
	private float BlackTarget;		// Where the black is heading

	// Sets the wash at once
	public void SetWash(float value)
	{
		Wash = value;
		WashTarget = value;
	}

	public void FadeFromWash()
	{
		WashTarget = 0.0f;
	}

	public void FadeToBlack()
	{
		BlackTarget = 1.0f;
	}

	public void FadeFromBlack()
	{
		BlackTarget = 0.0f;
	}

	void Update()
	{
		// Move both toward their targets
		float step = Time.deltaTime / FadeTime;
		Wash = Mathf.MoveTowards(Wash, WashTarget, step);
		Black = Mathf.MoveTowards(Black, BlackTarget, step);

		Material mat = GetComponent<MeshRenderer>().sharedMaterial;
		mat.SetFloat("_Wash", Wash);
		mat.SetFloat("_Black", Black);
	}

	/// <summary>
	/// Writes the current values and the theme's vignette power at once
	/// </summary>
	public void ForcedUpdate()
	{
		Material mat = GetComponent<MeshRenderer>().sharedMaterial;
		mat.SetFloat("_Wash", Wash);
		mat.SetFloat("_Black", Black);
		mat.SetFloat("_VignettePower", GameManager.instance.CurrentVignettePower);
	}
}
