/*
 * Holds particle roots and audio sources that are fired by index. Start clears and stops every
 * particle system under each root, so nothing shows until TriggerEffect restarts all systems under
 * the chosen root. TriggerAudio plays one source.
 */
using UnityEngine.Assertions;
using UnityEngine;

public class EffectTrigger : MonoBehaviour {
	public GameObject[] Particles;
	
	public AudioSource[] Sounds;
	// Use this for initialization
	void Start () {
		foreach (GameObject target in Particles) {
			ParticleSystem[] systems = target.GetComponentsInChildren<ParticleSystem> ();
			foreach (ParticleSystem system in systems) {
				if (system) {
					system.Clear ();
					system.Stop ();
				}
			}
		}
	}

	public void TriggerEffect(int index) {
		// An index at or past the end of the array does nothing.
		if (index < Particles.Length) {
			ParticleSystem[] systems = Particles[index].GetComponentsInChildren<ParticleSystem> ();
			foreach (ParticleSystem system in systems) {
				if (system) {
					system.Clear ();
					system.Play ();
				}
			}
		}
	}

	public void TriggerAudio(int index) {
		if (index < Sounds.Length) {
			Sounds[index].Play ();
		}
	}
}
