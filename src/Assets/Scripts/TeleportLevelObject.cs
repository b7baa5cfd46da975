using UnityEngine;

/// <summary>
/// Hands the player to the target object. The travel itself happens in PlayerScript.TeleportTo.
/// </summary>
public class TeleportLevelObject : MonoBehaviour
{
	public enum TeleportType
	{
		Doorway,
		Chute
	};
	public TeleportType Type;					// Different models need different rotations
	public GameObject TeleportTo;				// Location to teleport to (direction is the forward of this game object)	
	public float TeleportTime = 0.5f;			// The time to travel

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	// Public Methods
	public void DoTeleport(PlayerScript player)
	{
		if(player)
		{
			// A null player is ignored. TeleportTo is passed as-is.
			player.TeleportTo(TeleportTo,TeleportTime);
		}
	}
}
