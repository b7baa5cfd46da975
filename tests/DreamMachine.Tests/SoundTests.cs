/*
 * Tests check where game sounds go and how they change over frames. The UI sound and the intro's
 * motif are checked for the right mixer groups, while FadingAudio is checked to ramp volume up and
 * down. The effect and SFX triggers must play the index or clip they are given, theme music must
 * restart only for a different clip, and CameraShake must come back to its start. Timings are
 * counted in Step calls, so the asserted volumes rely on how many frames each fade takes.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// UI sounds, fading audio, motifs, SFX and effect triggers, theme music and camera shake
/// </summary>
public class SoundTests : GameTest
{
	[Fact]
	public void UISoundsMotifsAndFadingAudioPlay()
	{
		StartLevel(4);
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Back);
		// The second AudioSource holds the one-shots. "Hard" was played during level start, so it
		// is first, and Back is the latest.
		AudioSource ui = UIAudioManager.instance.GetComponents<AudioSource>()[1];
		Assert.Equal("Back", ui.oneShots[ui.oneShots.Count - 1].name);
		Assert.Equal("Hard", ui.oneShots[0].name);
		Assert.Same(GameMaster.instance.MixerSFXGroup, ui.outputAudioMixerGroup);

		// The intro played a motif on the music group
		AudioSource motif = GameManager.instance.GetComponent<AudioSource>();
		Assert.True(motif.isPlaying);
		Assert.Equal("Motif", motif.clip.name);
		Assert.Equal(2.0f, motif.volume);
		Assert.Same(GameMaster.instance.MixerMusicGroup, motif.outputAudioMixerGroup);

		FadingAudio fading = Scenes.Add<FadingAudio>("Hum", null);
		// One step lets FadingAudio set up its AudioSource, which stays silent until PlaySound is
		// called.
		Step();
		AudioSource hum = fading.GetComponent<AudioSource>();
		Assert.False(hum.isPlaying);
		fading.PlaySound();
		// Fading in gives volume 0.4 after 6 steps and 1.0 after 30 more. Fading out reaches 0
		// within 13 steps and then stops the source.
		Step(6);
		Assert.True(hum.isPlaying);
		Assert.Equal(0.4f, hum.volume, 3);
		Step(30);
		Assert.Equal(1.0f, hum.volume);
		fading.StopSound();
		Step(13);
		Assert.Equal(0.0f, hum.volume);
		Assert.False(hum.isPlaying);
	}

	[Fact]
	public void EffectAndSFXTriggersPlayWhatTheyAreGiven()
	{
		Boot();
		EffectTrigger effects = Scenes.Add<EffectTrigger>("Effects", null);
		ParticleSystem sparks = Scenes.Add<ParticleSystem>("Sparks", effects.transform);
		ParticleSystem smoke = Scenes.Add<ParticleSystem>("Smoke", effects.transform);
		AudioSource bang = Scenes.Add<AudioSource>("Bang", effects.transform);
		effects.Particles = new GameObject[] { sparks.gameObject, smoke.gameObject };
		effects.Sounds = new AudioSource[] { bang };
		sparks.Play();
		Step();
		// After one frame the trigger has stopped the particle system, even though Play was called
		// on it.
		Assert.False(sparks.isPlaying);

		// TriggerEffect plays only the system at that index, so smoke runs and sparks stays
		// stopped.
		effects.TriggerEffect(1);
		Assert.True(smoke.isPlaying);
		Assert.False(sparks.isPlaying);
		// Index 2 is past the two particles, and the test goes on, so the call returns without
		// throwing.
		effects.TriggerEffect(2);
		effects.TriggerAudio(0);
		Assert.True(bang.isPlaying);

		SFXAnimTrigger steps = Scenes.Add<SFXAnimTrigger>("Steps", null);
		steps.SFXSounds = new AudioClip[] { Scenes.Clip("Step1"), Scenes.Clip("Step2") };
		// PlaySFX sets volume 0.5 and plays one clip, and PlayIndexedSFX plays Step2. That makes
		// two one-shots on the trigger's own source.
		steps.PlaySFX(0.5f);
		steps.PlayIndexedSFX(1);
		AudioSource source = steps.GetComponent<AudioSource>();
		Assert.Equal(0.5f, source.volume);
		Assert.Equal(2, source.oneShots.Count);
		Assert.Equal("Step2", source.oneShots[1].name);
	}

	[Fact]
	public void ThemeMusicChangesOnlyOnANewClipAndShakeComesToRest()
	{
		Boot();
		AudioSource music = GameMaster.instance.GetComponents<AudioSource>()[0];
		AudioClip theme = Scenes.Clip("Theme");
		GameMaster.instance.PlayThemeMusic(theme);
		Assert.True(music.isPlaying && music.loop);
		music.Pause();
		// The same clip while paused is not restarted, but a new clip starts playing.
		GameMaster.instance.PlayThemeMusic(theme);
		Assert.False(music.isPlaying);
		GameMaster.instance.PlayThemeMusic(Scenes.Clip("Boss"));
		Assert.True(music.isPlaying);
		GameMaster.instance.StopThemeMusic();
		Assert.False(music.isPlaying);
		Assert.Null(music.clip);

		GameObject cam = Scenes.Make("Cam", null, new Vector3(1, 2, 3));
		CameraShake shake = cam.AddComponent<CameraShake>();
		// The shake moves the camera visibly within one step, and after 20 more steps it is back
		// at exactly (1, 2, 3).
		shake.ShakeCamera(0.5f);
		Step();
		Assert.NotEqual(new Vector3(1, 2, 3).ToString(), cam.transform.localPosition.ToString());
		Step(20);
		Assert.True(cam.transform.localPosition == new Vector3(1, 2, 3));
	}
}
