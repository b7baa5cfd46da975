// Stand-ins for the native plug-ins: the Twitter share sheet and the 3D Touch (force touch) device plug-in.
// Their outcomes, device state and touches are set by the host.
using System.Collections.Generic;
using UnityEngine;

public static class TwitterPost
{
	public enum TwitterReturn { NothingPending, Successful, Cancelled }

	// The outcome the next share reports
	public static TwitterReturn Outcome = TwitterReturn.Successful;
	internal static string LastMessage;
	static TwitterReturn pending = TwitterReturn.NothingPending;

	public static void ShareOnTwitter(string message)
	{
		Debug.Log("Twitter: " + message);
		LastMessage = message;
		pending = Outcome;
	}

	// Reports the outcome once, then that nothing is pending
	public static TwitterReturn DidShare()
	{
		TwitterReturn result = pending;
		pending = TwitterReturn.NothingPending;
		return result;
	}
}

public enum ForceTouchState { Unsupported, Disabled, Enabled }

public struct NativeTouch
{
	public int id;
	public Vector3 pos;
	public Vector2 delta;
	public float force;
	public TouchPhase phase;
}

public static class ForceTouchPlugin
{
	public static ForceTouchState State = ForceTouchState.Unsupported;
	public static float ScaleFactor = 1f;
	public static bool TouchRadius;
	public static List<NativeTouch> Touches = new List<NativeTouch>();
	static bool tracking;

	public static ForceTouchState GetForceTouchState() { return State; }
	public static float GetScaleFactor() { return ScaleFactor; }
	public static bool SupportsTouchRadius() { return TouchRadius; }
	public static void StartTracking() { tracking = State == ForceTouchState.Enabled; }
	public static bool IsTracking() { return tracking && State == ForceTouchState.Enabled; }
	public static List<NativeTouch> GetNativeTouches() { return new List<NativeTouch>(Touches); }
}
