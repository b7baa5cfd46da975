/*
 * Runs a monkey boss fight built around clue pieces. One piece at a time slides from ClueStart
 * toward ClueEnd while Moving falls from 1 to 0. The Animator's Clash flag is raised as the piece
 * nears the end. When MonkeySmash is called, the piece is hidden, the matching electric section is
 * shown for ElectricTime, and the next piece is scheduled after ClueNextTime. LowerMonkey counts
 * hits; the hit that equals NumHitsTillDead starts the death sequence, after which Update and
 * IdleBasePlaying return immediately.
 */
using UnityEngine.Assertions;
using UnityEngine;
public class BossMonkeyLogic : MonoBehaviour {
	public ActionLevelObject BossObject;
	public ActionLevelObject ExitAnim;
	public ActionLevelObject[] ElectricSections;
	public ActionLevelObject BackgroundAnim;
	public Material ElectricMaterial;
	public float ElectricTime = 2.0f;
	public int NumIdles = 0;
	public int NumHitsTillDead = 10;
	public float BlockHitDist = 0.1f;
	public Transform RotatingSections;
	public Transform ClueObject;
	public Transform ClueStart;
	public Transform ClueEnd;
	public Transform[] CluePieces;
	public Transform ClueHolder;
	public float ClueSpeed = 0.5f;
	public float ClueNextTime = 3.0f;
	public ParticleSystem ClashParticles;
	public AudioClip SFXElectricLoop;
	public AudioClip SFXElectricStart;
	public AudioClip[] SFXMonkeyDrop;
	public AudioClip SFXMonkeyDeath;

	float NextPieceTimer;
	float Moving;
	Transform CurrentPiece;
	int CurrentPieceIndex;
	bool BlockHit;
	bool IsDead;
	int NumHits;
	float ElectricTimer;
	Animator AnimController;

	AudioSource ElectricLoopSFX;
	AudioSource ElectricStartSFX;
	AudioSource MonkeyDropSFX;

	int SameBlockCount;

	/// <summary>
	/// Equality means the death sequence fires once, on exactly the NumHitsTillDead-th hit. Every
	/// other hit plays a random drop sound.
	/// </summary>
	public void LowerMonkey() {
		BossObject.DoAction ();
		NumHits++;
		if (NumHits == NumHitsTillDead)
		{
			DeathSequence ();
			MonkeyDropSFX.PlayOneShot (SFXMonkeyDeath);
		}
		else
		{
			HelperFunctions.PlayRandomSound (MonkeyDropSFX, SFXMonkeyDrop);
		}
	}

	public void IdleBasePlaying() {
		if (IsDead)
			return;

		// Random.Range with ints excludes the maximum, so IdleNum falls between 1 and NumIdles.
		// With NumIdles 0, it is always 1.
		int idleNum = Random.Range (0, NumIdles);
		AnimController.SetInteger ("IdleNum", idleNum + 1);
		AnimController.SetBool ("Clash",false);
		// Clearing BlockHit lets the next approaching piece raise Clash again.
		BlockHit = false;
	}

	/// <summary>
	/// Needs a current piece. The piece is parked back under ClueHolder, and the electric section
	/// with the same index as the piece is lit.
	/// </summary>
	public void MonkeySmash() {
		
		ClashParticles.Clear ();
		ClashParticles.Play ();
		CurrentPiece.parent = ClueHolder;
		CurrentPiece.gameObject.SetActive (false);
		// A null piece makes Update count down NextPieceTimer toward the next delivery.
		CurrentPiece = null;

		ElectricSections [CurrentPieceIndex].gameObject.SetActive (true);	
		ElectricStartSFX.Play ();
		ElectricLoopSFX.Play ();
		BackgroundAnim.DoAction ();
		ElectricTimer = ElectricTime;

		NextPieceTimer = ClueNextTime;

	}

	void Start () {
		AnimController = GetComponent<Animator> ();

		ElectricLoopSFX = HelperFunctions.CreateAudioSource (gameObject, HelperFunctions.MixerGroup.AudioGroup_SFX);
		ElectricLoopSFX.clip = SFXElectricLoop;
		ElectricLoopSFX.loop = true;

		ElectricStartSFX = HelperFunctions.CreateAudioSource (gameObject, HelperFunctions.MixerGroup.AudioGroup_SFX);
		ElectricStartSFX.clip = SFXElectricStart;

		MonkeyDropSFX = HelperFunctions.CreateAudioSource (gameObject, HelperFunctions.MixerGroup.AudioGroup_SFX);

		// Every piece starts parked and hidden under ClueHolder.
		foreach (Transform piece in CluePieces) {
			piece.parent = ClueHolder;
			piece.transform.localPosition = Vector3.zero;
			piece.gameObject.SetActive (false);
		}

		NextPieceTimer = ClueNextTime;

		CurrentPieceIndex = 0;
		foreach (ActionLevelObject action in ElectricSections) {
			action.gameObject.SetActive (false);
		}

		IdleBasePlaying ();
		ClashParticles.Stop ();
	}

	void Update () {
		if (IsDead)
			return;

		if (CurrentPiece) {
			float moveVal = ClueSpeed * Time.deltaTime;
			Moving -= moveVal;

			// Moving is 1 at ClueStart and 0 at ClueEnd. With ClueSpeed 0.5, the trip takes 2
			// seconds, and after it the piece stops at its last position until smashed.
			if (Moving > 0.0f) {
				// With BlockHitDist 0.1, Clash is raised once during the last tenth of the trip.
				if ((Moving < BlockHitDist) && (!BlockHit)) {
					BlockHit = true;
					AnimController.SetBool ("Clash", true);
				}
				CurrentPiece.position = Vector3.Lerp (ClueEnd.position,ClueStart.position,Moving);
			}
		} else {
			NextPieceTimer -= Time.deltaTime;
			if (NextPieceTimer <= 0.0f) {
				// SameBlockCount is reset only when it forces a switch. So the second repeat of
				// the previous index, not necessarily in consecutive draws, is replaced by 0, or
				// by 1 if the draw was 0.
				int nextIndex = Random.Range (0,ElectricSections.Length);
				if (CurrentPieceIndex == nextIndex) {
					SameBlockCount++;
					if (SameBlockCount >= 2) {
						if (nextIndex == 0) {
							nextIndex = 1;
						} else {
							nextIndex = 0;
						}
						SameBlockCount = 0;
					}
				}
				CurrentPieceIndex = nextIndex;
				DeliverBlock (CurrentPieceIndex);
			}
		}

		// The electric timer runs whether or not a piece is moving.
		if (ElectricTimer > 0.0f) {
			ElectricTimer -= Time.deltaTime;
			if (ElectricTimer <= 0.0f) {
				StopElectrics ();
			}
		}
	}

	void StopElectrics() {
		ElectricSections [CurrentPieceIndex].gameObject.SetActive (false);	
		ElectricLoopSFX.Stop ();
	}

	void DeathSequence() {
		StopElectrics ();
		IsDead = true;
		ExitAnim.DoAction ();
	}
	void DeliverBlock(int blockIndex) {
		ClashParticles.Stop ();
		Transform nextPiece = CluePieces[blockIndex];
		CurrentPiece = nextPiece;
		CurrentPiece.position = ClueStart.position;
		nextPiece.parent = ClueObject;
		nextPiece.gameObject.SetActive (true);
		// Resetting Moving to 1 starts the slide from ClueStart.
		Moving = 1.0f;
	}
}
