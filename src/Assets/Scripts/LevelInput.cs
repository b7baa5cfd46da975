/*
 * Turns the first touch into press, drag and release calls on InteractLevelObject and reports the
 * press state to GameManager. While the force-touch plugin is tracking, native touches are merged
 * each frame into Touches with Unity-style phases; otherwise Unity's own touch input is used. A
 * press raycasts the Interactable layer and starts the hit object, and moves feed MoveObject. A
 * release stops the object and raycasts again, turning any PlayerScript on the hit object's
 * parent.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelInput : MonoBehaviour
{
	private const int LEFT_MOUSE = 0;
	private InteractLevelObject InteractObject;
	private bool PressedDown;

	public List<NativeTouch> Touches;
	public bool SupportsTouchRadius;
	public ForceTouchState ForceTouchState;

	private float PressForce = 1.0f;
	public float NativeTouchScale = 1.0f;

	// Use this for initialization
	void Awake()
	{
		NativeTouchScale = ForceTouchPlugin.GetScaleFactor();
		SupportsTouchRadius = ForceTouchPlugin.SupportsTouchRadius();
		Touches = new List<NativeTouch>();
	}

	void Start()
	{
		ForceTouchState = ForceTouchPlugin.GetForceTouchState();
		if( ForceTouchState == ForceTouchState.Enabled )
		{
			ForceTouchPlugin.StartTracking();
		}
	}

	void UpdateNativeTouches()
	{
		// Drops touches that are already Ended and provisionally marks every other touch Ended.
		// HandleNativeInput revives a touch only if the plugin reports it again this frame, so a
		// lifted touch shows Ended for exactly one frame.
		for( int idx = Touches.Count - 1; idx >= 0; idx-- )
		{
			var touch = Touches[idx];
			if( touch.phase == TouchPhase.Ended )
			{
				Touches.RemoveAt( idx );
			}
			else
			{
				touch.phase = TouchPhase.Ended;
				Touches[idx] = touch;
			}
		}
	}

	void HandleNativeInput( NativeTouch touch )
	{
		for( int idx = 0; idx < Touches.Count; idx++ )
		{
			var currentTouch = Touches[idx];
			if( currentTouch.id == touch.id )
			{
				// Known ids become Moved or Stationary according to their delta; unknown ids are
				// appended as Began.
				touch.phase = (touch.delta != Vector2.zero) ? TouchPhase.Moved : TouchPhase.Stationary;
				Touches[idx] = touch;
				return;
			}
		}

		touch.phase = TouchPhase.Began;
		Touches.Add( touch );
	}

	// Update is called once per frame
	void Update()
	{
		// Blocked input skips everything below, leaving GameManager's press state as it was last
		// set.
		if (GameMaster.instance && !GameMaster.instance.IsAllowedInGameInput ()) {
			return;
		}

		if( ForceTouchPlugin.IsTracking () ) {
			UpdateNativeTouches();
			var nativeTouches = ForceTouchPlugin.GetNativeTouches();
			for (int idx = 0; idx < nativeTouches.Count; idx++) {
				HandleNativeInput( nativeTouches[idx] );
			}

			if( Touches.Count > 0 ) {
				// The primary touch is whichever entry stays first in the list, which after
				// removals may be a different finger.
				var primaryTouch = Touches[0];
				if( primaryTouch.phase == TouchPhase.Began ) {
					PressedDown = true;
					HandleHitObjectDown( primaryTouch.pos );
				}
				else if( primaryTouch.phase == TouchPhase.Ended ) {
					if (InteractObject != null) {
						InteractObject.StopMove();
					}
					InteractObject = null;
					HandleHitObjectUp( primaryTouch.pos );
					PressedDown = false;
				}
				else {
					if (InteractObject != null) {
						InteractObject.MoveObject(primaryTouch.pos);
					}
				}

				if( PressedDown )
				{
					PressForce = primaryTouch.force;
				}
			}
		}
		else {
			if( Input.touchCount > 0 ) {
				Touch touch = Input.GetTouch (0);
				if (touch.phase == TouchPhase.Began) {
					PressedDown = true;
					HandleHitObjectDown (touch.position);
				} else if (touch.phase == TouchPhase.Ended) {
					if (InteractObject != null) {
						InteractObject.StopMove ();
					}
					InteractObject = null;
					HandleHitObjectUp (touch.position);
					PressedDown = false;
				} else {
					if (InteractObject != null) {
						InteractObject.MoveObject (touch.position);
					}
				}
			}
		}

		if (GameManager.instance) {
			// Characters are held still while a press is down; force is written only while the
			// plugin is tracking.
			GameManager.instance.StopCharacters = PressedDown;
			if (ForceTouchPlugin.IsTracking ()) {
				if( PressedDown ) {
					GameManager.instance.PressForce = PressForce;
				}
				else {
					GameManager.instance.PressForce = 0.0f;
				}
			}
		}
	}

	void HandleHitObjectDown (Vector3 pos)
	{
		RaycastHit hitInfo;
		Ray hitRay = Camera.main.ScreenPointToRay (pos);

		int layerMask = 1 << LayerMask.NameToLayer ("Interactable");

		if (Physics.Raycast (hitRay, out hitInfo, Mathf.Infinity, layerMask)) {
			GameObject hitObj = hitInfo.transform.gameObject;
			if (hitObj != null) {
				InteractLevelObject interactObj = hitObj.GetComponent<InteractLevelObject> ();
				// Pressing the object that is already held does not restart it.
				if (interactObj != null && InteractObject != interactObj) {
					InteractObject = interactObj;
					InteractObject.StartMove (pos);
				}
			}
		}
	}

	void HandleHitObjectUp (Vector3 pos)
	{
		RaycastHit hitInfo;
		Ray hitRay = Camera.main.ScreenPointToRay (pos);

		int layerMask = 1 << LayerMask.NameToLayer ("Interactable");

		if (Physics.Raycast (hitRay, out hitInfo, Mathf.Infinity, layerMask)) {
			// The turn is applied to the parent of the collider that was hit, not to the
			// collider's own object.
			Transform levelTransform = hitInfo.transform.parent;
			if (levelTransform) {
				PlayerScript playerScript = levelTransform.gameObject.GetComponent<PlayerScript> ();
				if (playerScript != null) {
					playerScript.TurnPlayer (true);
				}
			}
		}
	}
}
