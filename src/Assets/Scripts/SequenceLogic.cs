using UnityEngine;

/// <summary>
/// Cutscene driver. Each public method is one step of a sequence: animation, audio, camera, fades,
/// mesh swaps, player hand-off.
/// </summary>
public class SequenceLogic : MonoBehaviour
{
	public Animation[] AnimObjects;				// Animation Objects
	public AnimationClip[] AnimClips;           // Anination Clips (ordered by the animation objects)
	public AudioSource[] AudioSources;          // Audio sources

	public PlayerScript PlayerCharacter;		// Players equipped when entering the level
	public PlayerScript PlayerCharacterInverted;// Inverted player character
	public Transform PlayerAttach;				// Place to attach the player
	public Animator PlayerIntroCharacter;		// Animator for the player during the intro

	public VignetteController Vignette;			// The vignette to control
	public GameObject Background;				// The background mesh
	public float SmallVignetteScale = 1.0f;		// For the smaller vignette in the Intro

	public GameObject TutorialHUDSpin;			// The tutorial element for moving the HUD

	public GameObject[] HideMeshes;				// for shot-4, hiding these objects
	public GameObject[] ToggleMeshes;			// for shot-4, toggle these objects on then off													

	private Vector3 InitialCamPos;				// The initial camera position
	private Vector3 InitialVignetteScale;		// The initial vignette scale
	private bool ToggleMeshOnOff;				// Toggle the mesh on/off each time triggered

	void Start()
	{
		// Captured once so that leaving perspective mode returns the camera to this local
		// position.
		InitialCamPos = Camera.main.transform.localPosition;
		if(TutorialHUDSpin) { TutorialHUDSpin.SetActive(false); }					// Turn off the previous Tutorial Hud

		if(Vignette)
		{
			InitialVignetteScale = Vignette.transform.localScale;					// Initial small scale
		}

		// Hide and show meshes toggled
		for(int i=0;i<ToggleMeshes.Length;i+=2)
		{
			// ToggleMeshes is read as pairs that must have an even length. The even entry starts
			// visible and the odd entry starts hidden.
			ToggleMeshOnOff = true;
			ToggleMeshes[i].SetActive(true);
			ToggleMeshes[i+1].SetActive(false);
		}
	}

	public void PlayAnims()
	{
		if(AnimObjects.Length > 0)			// A queue of animation objects
		{
			// AnimClips[i] plays on AnimObjects[i], so AnimClips needs at least as many entries.
			int ClipIndex = 0;
			foreach(Animation anObject in AnimObjects)
			{
				anObject.Play( AnimClips[ClipIndex].name);
				Debug.Log("Play clip " + AnimClips[ClipIndex].name);
				ClipIndex++;
			}
		}
	}

	public void PlayAnim(int index)
	{
		// With no AnimObjects, the indexed clip plays on this object's own Animation component
		// instead.
		if(AnimObjects.Length > 0)
		{
			// Play the animation indexed
			Animation OneAnimObject = AnimObjects[index];
			if(OneAnimObject)
			{
				OneAnimObject.Play( AnimClips[index].name);
				Debug.Log("Play clip " + AnimClips[index].name);
			}
		}
		else
		{
			// Use the animation component
			Animation OneAnimObject = GetComponent<Animation>();
			if(OneAnimObject)
			{
				OneAnimObject.Play( AnimClips[index].name);
				Debug.Log("Play clip " + AnimClips[index].name);
			}
		}
	}

	public void PlayAudio(int index)
	{
		// An index past the end is ignored silently.
		if(AudioSources.Length > index)
		{
			// Play the audio source indexed
			AudioSources[index].Play();
		}
	}

	public void StopAudio(int index)
	{
		if(AudioSources.Length > index)
		{
			// Stop the audio source indexed
			AudioSources[index].Stop();
		}
	}

	public void AttachPlayer()
	{
		if(PlayerCharacter != null)
		{
			// Make this a child
			if(PlayerAttach != null)
			{
				// Setting parent keeps the world pose, so the player does not jump when attached.
				PlayerCharacter.transform.parent = PlayerAttach;
			}
			else
			{
				PlayerCharacter.transform.parent = transform;
			}
		}

		if(PlayerIntroCharacter != null)
		{
			// Make this a child
			if(PlayerAttach != null)
			{
				PlayerIntroCharacter.transform.parent = PlayerAttach;
			}
			else
			{
				PlayerIntroCharacter.transform.parent = transform;
			}	
		}
	}

	public void EnablePlayer()
	{
		if(PlayerCharacter != null)
		{
			PlayerCharacter.gameObject.SetActive(true);
			PlayerCharacter.StartPlayer();
		}
	}

	public void DisablePlayer()
	{
		if(PlayerCharacter != null)
		{
			PlayerCharacter.TogglePaused();
		}
	}

	public void LoadNextLevel()
	{
		GameMaster.instance.LoadNextLevel();
	}

	public void FadeToBlack()
	{
		// Call the Vignette
		if(Vignette)
		{
			Vignette.FadeToBlack();
		}
	}

	public void FadeFromBlack()
	{
		if(Vignette)
		{
			Vignette.FadeFromBlack();
		}
	}

	public void ChangeCamera(string camName)
	{
		// Set the Camera Parent without moving the camera	 (so the sequence camera is the parent)
		Debug.Log("ChangeCamera called " + camName);
		var potentialCamParent = transform.FindChild(camName);
		if(potentialCamParent)
		{
			Camera camera = Camera.main;
			camera.transform.parent = potentialCamParent;
			// Default FOV for shot cameras. The named shots below override it and must match child
			// paths exactly.
			float Fov = 53.0f;
			if(camName == "Cam_Shot_03_171_253")
			{
				Fov = 43.0f;
			}
			else if(camName == "Cam_Shot_04_254_371")
			{
				// Shot 4 also hides HideMeshes[0].
				HideMesh(0);
				Fov = 40.0f;
			}
			else if(camName == "Cam_Override/Cam")
			{
				Fov = 45.0f;
			}
			else if(camName == "Cam_Shot_03_171_371")
			{
				Fov = 40.0f;
			}
			// This zeroes the local position and applies a -90 degree yaw, so the camera takes the
			// shot node's pose.
			SetPerspectiveCamera(true,Fov,camera);
		}
	}

	public void SetCamera(string camName)
	{
		// Set the Camera Parent without moving the camera	 (so the sequence camera is the parent)
		Debug.Log("SetCamera called " + camName);
		var potentialCamParent = transform.Find(camName);
		if(potentialCamParent)
		{
			Camera camera = Camera.main;
			// Snaps to the node like ChangeCamera but keeps the current projection and FOV.
			camera.transform.parent = potentialCamParent;
			camera.transform.localPosition = Vector3.zero;
			camera.transform.localRotation = Quaternion.Euler(new Vector3(0.0f,-90.0f,0.0f));
		}
		else
		{
			Debug.Log("Camera Object not found");
		}
	}

	public void ResetCamera()
	{
		Camera camera = Camera.main;
		ShowTutorialHUDSpin();					// Turn on the new Tutorial "Spin HUD"
		camera.transform.parent = GameManager.instance.transform;
		if(PlayerIntroCharacter != null)
		{
			PlayerIntroCharacter.SetBool("IsSleeping",true);
		}
		// The 60 FOV is stored but has no effect while the camera is orthographic.
		SetPerspectiveCamera(false,60.0f,camera);
	}

	public void ToggleMesh()
	{
		for(int i=0;i<ToggleMeshes.Length;i+=2)
		{
			if(ToggleMeshOnOff == true)
			{
				ToggleMeshes[i].SetActive(false);
				ToggleMeshes[i+1].SetActive(true);
			}
			else
			{
				ToggleMeshes[i].SetActive(true);
				ToggleMeshes[i+1].SetActive(false);
			}
		}
		// A single flag covers all pairs, so every pair switches together.
		ToggleMeshOnOff = ! ToggleMeshOnOff;
	}

	public void TriggerEndSequenceLogic()
	{
		// called this at end of the level sequence
		PlayerCharacter.PlayerExistingLevelWithoutMagnet();
		// Both player objects must be assigned. Neither is null-checked.
		PlayerCharacterInverted.PlayerExistingLevelWithoutMagnet();
		if(GameMaster.instance)
		{
			GameManager.instance.CaptureLevelTimer();
		}
	}

	public void EndSequenceResults()
	{
		// Show the Results Screen
		if(GameMaster.instance && GameMaster.instance.IsCurrentlLevelSavable())
		{
			// Only savable levels show the results screen.
			GameMaster.instance.ShowResultsScreen();
		}
	}

	public void AllowInGameInput()
	{
		// Called at end of intro sequence
		if(GameMaster.instance)
		{
			GameMaster.instance.SetInGameMovement(true);
		}
	}

	// Private Methods
	private void SetPerspectiveCamera(bool OnOff,float fov,Camera cam)
	{
		if(OnOff)
		{
			cam.orthographic = false;
			cam.transform.localPosition = Vector3.zero;
			cam.transform.localRotation = Quaternion.Euler(new Vector3(0.0f,-90.0f,0.0f));
			cam.fieldOfView = fov;
			if(Vignette)
			{
				// Example: with SmallVignetteScale 0.5 the vignette becomes 0.55 x 0.9. The
				// orthographic branch restores the scale captured in Start.
				Vector3 VScale = new Vector3(1.1f,1.8f,1.0f);
				Vignette.transform.localScale = VScale * SmallVignetteScale;
			}

			if(Background)
			{
				Background.SetActive(false);
			}
		}
		else
		{
			cam.orthographic = true;
			cam.transform.localPosition = InitialCamPos;
			cam.transform.localRotation = Quaternion.Euler(new Vector3(0.0f,0.0f,0.0f));
			if(Vignette)
			{
				Vignette.transform.localScale = InitialVignetteScale;
			}

			if(Background)
			{
				Background.SetActive(true);
			}
		}
	}

	public void ShowTutorialHUDSpin()
	{
		if(TutorialHUDSpin)
		{
			TutorialHUDSpin.SetActive(true);
		}
	}

	// Privates
	private void ShowMesh(int index)
	{
		// An out-of-range index is ignored.
		if(HideMeshes.Length > index)
		{
			HideMeshes[index].SetActive(true);
		}
	}

	private void HideMesh(int index)
	{
		if(HideMeshes.Length > index)
		{
			HideMeshes[index].SetActive(false);
		}
	}

}
