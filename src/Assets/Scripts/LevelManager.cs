/*
 * Sets up a level's input state, theme and player start, and runs in edit mode as well as in play
 * mode. Awake clears input overrides, and Start sets in-game movement from
 * AllowInGameInputAtStart. The first Update applies the theme once, and every Update after that
 * refreshes it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelManager : MonoBehaviour
{
	public ThemeDefinition Theme;

	#region Audio
	public bool PlayThemeMusic = true;
	#endregion

	private bool AppliedTheme = false;
    private PlayerScript[] Players;
	public bool AllowInGameInputAtStart;

	public void Awake ()
	{
		// Reset input overrides
		if (GameMaster.instance) {
			GameMaster.instance.ResetInputOverride ();
		}
	}

	public void Start ()
	{
		if (GameMaster.instance) {
			if (AllowInGameInputAtStart) {
				GameMaster.instance.SetInGameMovement (true);
			} else {
				GameMaster.instance.SetInGameMovement (false);
			}
		}
	}

    public void StartPlayers() {
        // Finds every active PlayerScript under this object and starts each one.
        Players = gameObject.GetComponentsInChildren<PlayerScript> ();
        foreach (PlayerScript player in Players) {
            player.StartPlayer();
        }
    }

	public void ProcessLevel ()
	{
	}

	public void ApplyTheme ()
	{
		if (Theme != null) {
			Debug.Log ("Applying the theme to the level...");
			Theme.ApplyThemeToShaders ();
		}
		else {
			Debug.Log ("No theme assigned to the level manager");
		}
	}

	public void PreLightmapping ()
	{
	}

	public void FixLevel ()
	{
	}

	void SetLightmapScale (MeshRenderer mesh, float value)
	{
	}

	public void PostLightmapping ()
	{
		// Passing true includes inactive children; non-movable objects become static and movable
		// ones are set non-static.
		LevelObject[] objs = gameObject.GetComponentsInChildren<LevelObject> (true);
		foreach (LevelObject obj in objs) {
			obj.gameObject.isStatic = !obj.IsMovable;
		}
	}

	public void SnapAllBlocksToGrid ()
	{
	}

	private void Update ()
	{
		if (AppliedTheme == false) {
			ApplyTheme ();
			AppliedTheme = true;
		}

		if (Theme) {
			Theme.UpdateTheme ();
		}
	}
}
