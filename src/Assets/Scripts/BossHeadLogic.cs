/*
 * Fires a projectile on a timer, alternating between two paths built from the world positions of
 * the children under LeftPathNodes and RightPathNodes. While the timer runs down, Update sweeps
 * the head's yaw; it also moves the projectile toward its current node and hides the explosion
 * after ExplodeTime. Fire explodes the previous shot where it rests, switches sides, places the
 * projectile on the new path's first node, and SetNextTarget walks the remaining nodes.
 */
using System.Collections.Generic;
using UnityEngine.Assertions;
using UnityEngine;

public class BossHeadLogic : MonoBehaviour {
	public Transform LeftPathNodes;
	public Transform RightPathNodes;
	public GameObject BossHead;
	public GameObject Projectile;
	public GameObject ProjectileExplode;
	public ParticleSystem ExplodeParticle;
	public Animation BallAnim;
	public Animator BossAnimator;
	public bool HasFired;
	public float FireTime = 5.0f;
	public float FireSpeed = 6.0f;
	public float ExplodeTime = 2.0f;
	public AudioClip SFXBossFire;
	public AudioClip[] SFXExplode;
	List<Vector3> LeftNodes = new List<Vector3>();
	List<Vector3> RightNodes = new List<Vector3>();
	float FireTimer;
	float ExplodeTimer;
	int FireNodeIndex;
	bool FiringLeft;
	bool Firing;
	Vector3 FireTargetPos;

	Animation ExplodeAnim;
	AudioSource OneShotSFX;
	AudioSource ExplodeSFX;

	/// <summary>
	/// Resets the animator's Shoot bool that Fire sets to true.
	/// </summary>
	public void FiredAnimEvent() {
		if (BossAnimator) {
			BossAnimator.SetBool ("Shoot",false);
		}
	}

	void Awake() {
		OneShotSFX = HelperFunctions.CreateAudioSource (gameObject,HelperFunctions.MixerGroup.AudioGroup_SFX);
		ExplodeSFX = HelperFunctions.CreateAudioSource (gameObject,HelperFunctions.MixerGroup.AudioGroup_SFX);
		// The explosion stays hidden until the first ExplodeBomb, and its Animation is cached for
		// replay.
		if (ProjectileExplode) {
			ProjectileExplode.SetActive (false);
			ExplodeAnim = ProjectileExplode.GetComponent<Animation> ();
		}
	}

	void Start () {
		if (LeftPathNodes) {
			foreach (Transform tx in LeftPathNodes) {
				LeftNodes.Add (tx.position);
			}
		}
		if (RightPathNodes) {
			foreach (Transform tx in RightPathNodes) {
				RightNodes.Add (tx.position);
			}
		}
		// The first shot comes one full FireTime after Start.
		FireTimer = FireTime;
	}
	
	// Update is called once per frame
	void Update () {
		if (FireTimer > 0.0f) {
			// The yaw is proportional to the time left. With FiringLeft, it goes from 90° to 0°,
			// otherwise from 0° to 90°; halfway through it is 45°.
			float percTimer = FireTimer / FireTime;
			float angle = percTimer * 90.0f;

			if (FiringLeft) {
				BossHead.transform.localRotation = Quaternion.Euler (new Vector3 (0, angle, 0));
			} else {
				BossHead.transform.localRotation = Quaternion.Euler (new Vector3 (0, 90.0f - angle, 0));
			}

			FireTimer -= Time.deltaTime;
			// Fire resets FireTimer to FireTime, so this branch repeats every FireTime seconds.
			if (FireTimer < 0.0f) {
				Fire ();
			}

		}

		if (Firing) {
			Projectile.transform.position = Vector3.MoveTowards (Projectile.transform.position, FireTargetPos, FireSpeed * Time.deltaTime);
			float dist = Vector3.Distance(Projectile.transform.position,FireTargetPos);

			// Within 0.05 units of a node, the projectile aims at the next one. At the end of the
			// path the target stays on the last node, so the projectile rests there until the next
			// Fire.
			if (dist <= 0.05f) {
				SetNextTarget ();
			}
		}

		if (ExplodeTimer > 0.0f) {
			ExplodeTimer -= Time.deltaTime;
			if (ExplodeTimer <= 0.0f) {
				ProjectileExplode.SetActive (false);
			}	
		}
	}
	bool SetNextTarget() {
		// Index 0 is the start node set by Fire, so the first target is node 1. Past the end, the
		// method returns false and leaves the target unchanged.
		FireNodeIndex++;
		if (FiringLeft) {
			if (FireNodeIndex < LeftNodes.Count) {
				FireTargetPos = LeftNodes [FireNodeIndex];
			} else {
				return false;
			}
		} else {
			if (FireNodeIndex < RightNodes.Count) {
				FireTargetPos = RightNodes [FireNodeIndex];
			} else {
				return false;
			}
		}
		return true;
	}

	void ExplodeBomb() {
		// HasFired is set only after this call in Fire, so the very first shot has nothing to
		// explode.
		if (HasFired) {
			ExplodeAnim.Play ();
			ExplodeParticle.Clear ();
			ExplodeParticle.Play ();
			HelperFunctions.PlayRandomSound (ExplodeSFX,SFXExplode);
			// The explosion is placed below the projectile by its local height plus 0.6.
			float hOffset = Projectile.transform.localPosition.y;
			Vector3 offsetPos = Projectile.transform.position;
			offsetPos.y -= (hOffset+0.6f);
			ProjectileExplode.transform.position = offsetPos;
			ProjectileExplode.SetActive (true);
			ExplodeTimer = ExplodeTime;
		}
	}

	void Fire() {
		// Explodes the previous shot before the projectile is moved to a new path.
		ExplodeBomb ();

		FireNodeIndex = 0;
		Firing = true;
		FireTimer = FireTime;
		HasFired = true;
		OneShotSFX.PlayOneShot (SFXBossFire);
		if (BossAnimator) {
			BossAnimator.SetBool ("Shoot",true);
		}
		if (BallAnim) {
			BallAnim.Play ("BallBounceAnim");
			BallAnim["BallBounceAnim"].time = 0.0f;
			BallAnim["BallBounceAnim"].speed = 1.5f;
		}

		// FiringLeft starts false, so the first shot uses the left path.
		FiringLeft = !FiringLeft;
		if (FiringLeft) {
			BossHead.transform.localRotation = Quaternion.Euler (new Vector3 (0, (90.0F), 0));
		} else {
			BossHead.transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 0));
		}
		if (FiringLeft) {
			// Each side needs at least one node, since node 0 is read directly.
			Projectile.transform.position = LeftNodes [0];
		} else {
			Projectile.transform.position = RightNodes [0];
		}
		SetNextTarget ();
	}

}
