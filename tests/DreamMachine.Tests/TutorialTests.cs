/*
 * Tests build a level 4 scene with one tutorial action object carrying a TutorialController, its
 * show and hide clips, a finger, a HUDFinger with an Animator and a ripple. After 30 steps of
 * play, they call DoAction with step numbers and check the finger's visibility, animation and
 * Animator flags, and the info text. Another test sets the finger's modes directly and steps the
 * ripple through its growth and fade.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The tutorial steps, the finger's modes and its ripple
/// </summary>
public class TutorialTests : GameTest
{
	/// <summary>
	/// The scene is only built when StartLevel(4) loads it. The object returned is looked up in the
	/// running scene after 30 steps.
	/// </summary>
	static ActionLevelObject Tutorial()
	{
		ActionLevelObject action = null;
		ReplaceScene(4, () =>
		{
			Scenes.Level(new Vector3(3, 0, 0));
			action = Scenes.Add<ActionLevelObject>("Tutorial", null);
			action.Type = ActionLevelObject.ActionType.Tutorial;
			GameObject go = action.gameObject;
			TutorialController tutorial = go.AddComponent<TutorialController>();
			tutorial.ShowFingerAnim = new AnimationClip { name = "ShowFinger" };
			tutorial.HideFingerAnim = new AnimationClip { name = "HideFinger" };
			Animation anim = go.AddComponent<Animation>();
			anim.AddClip(tutorial.ShowFingerAnim, "ShowFinger");
			anim.AddClip(tutorial.HideFingerAnim, "HideFinger");
			tutorial.TheFinger = Scenes.Make("Finger", go.transform);
			tutorial.TheFinger.SetActive(false);
			HUDFinger finger = go.AddComponent<HUDFinger>();
			finger.AnimComp = go.AddComponent<Animator>();
			finger.RippleMesh = Scenes.Make("Ripple", go.transform).transform;
			finger.RippleMesh.gameObject.AddComponent<MeshRenderer>().sharedMaterial = Scenes.Mat("Ripple");
			finger.RippleMesh.gameObject.AddComponent<HUDRipple>().TheFinger = finger;
		});
		StartLevel(4);
		Step(30);
		return Find<ActionLevelObject>();
	}

	/// <summary>
	/// This returns null when no info controller exists, meaning no text is shown.
	/// </summary>
	static string InfoText()
	{
		UIInfoController info = Find<UIInfoController>();
		return info ? info.InfoText.text : null;
	}

	[Fact]
	public void StepsShowAndHideTheFingerAndText()
	{
		// Force touch is enabled before the level starts, and all steps below are checked with it
		// on.
		ForceTouchPlugin.State = ForceTouchState.Enabled;
		ActionLevelObject tutorial = Tutorial();
		Animation anim = tutorial.GetComponent<Animation>();
		Animator finger = tutorial.GetComponent<Animator>();

		// Step 0 shows the finger holding down, step 1 hides it and clears the text, steps 2 and 4
		// set new text, and step 5 clears it again.
		tutorial.DoAction(0);
		Assert.True(tutorial.GetComponent<TutorialController>().TheFinger.activeSelf);
		Assert.True(anim.IsPlaying("ShowFinger"));
		Assert.True(finger.GetBool("HoldDown"));
		// The robot's own hiding of its warning leaves the tutorial text
		Step(10);
		Assert.Equal("Tap and hold to stop the robot", InfoText());

		tutorial.DoAction(1);
		Assert.True(anim.IsPlaying("HideFinger"));
		Step();
		Assert.Null(InfoText());

		tutorial.DoAction(2);
		Step();
		Assert.Equal("Press harder to slow the robot down", InfoText());
		tutorial.DoAction(3);
		tutorial.DoAction(4);
		Step();
		Assert.Equal("Tap the robot to turn it around", InfoText());
		Assert.False(finger.GetBool("HoldDown"));
		tutorial.DoAction(5);
		Step();
		Assert.Null(InfoText());
	}

	[Fact]
	public void FingerHoldsAndItsRippleGrowsAndFades()
	{
		HUDFinger finger = Tutorial().GetComponent<HUDFinger>();
		// In mode 0, FinishedHold sets the flag, and switching to mode 1 clears it.
		finger.SetMode(0);
		finger.FinishedHold();
		Assert.True(finger.AnimComp.GetBool("FinishedHold"));
		finger.SetMode(1);
		Assert.False(finger.AnimComp.GetBool("FinishedHold"));

		// The ripple grows and fades linearly: scale 1 and alpha 0.5 after 31 steps, then scale 2
		// and alpha 0 after 30 more.
		finger.RippleMesh.GetComponent<HUDRipple>().StartRipple();
		Step(31);
		Assert.Equal(1.0f, finger.RippleMesh.localScale.x, 1);
		Assert.Equal(0.5f, finger.RippleMesh.GetComponent<MeshRenderer>().sharedMaterial.GetColor("_Color").a, 1);
		Step(30);
		Assert.Equal(2.0f, finger.RippleMesh.localScale.x, 1);
		Assert.Equal(0.0f, finger.RippleMesh.GetComponent<MeshRenderer>().sharedMaterial.GetColor("_Color").a);
	}
}
