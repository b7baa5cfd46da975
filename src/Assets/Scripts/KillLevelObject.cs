using UnityEngine;

public class KillLevelObject : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Kills only colliders tagged Player that carry a PlayerScript.
	/// </summary>
	void OnTriggerEnter (Collider other) {
		if (other.tag == "Player") {
			PlayerScript player = other.gameObject.GetComponent<PlayerScript>();
			if (player) {
				player.KillPlayer();
			}
		}
	}

}
