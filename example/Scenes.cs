/*
 * Builds each scene of the game in code and registers them with the host in build order, so a
 * scene's index is its position among Register's AddScene calls: Boot 0, Startup 1, Frontend 2,
 * Level01 3, and so on. Boot makes the GameMaster object with its managers and a holder of UI
 * prefabs. The frontend and level builders share LevelRoot and Rig, and the levels also use Block
 * and Robot, to lay out a level root, a camera rig, walkable blocks and the player. Make, Add,
 * Label, Clip and Mat make blank objects and placeholder assets. RunUntil drives the host one
 * fixed frame at a time.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// The game's scenes in build order, built in code the way the scene files would hold them.
/// There is no art: meshes, sounds and textures are blank placeholders.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// RunUntil passes this step to Host.Step, so a frame count converts to game time: 5000 frames
	/// are about 167 seconds.
	/// </summary>
	public const float FrameTime = 1.0f / 30.0f;

	/// <summary>
	/// Startup assigns this each time it builds its scene, so it always refers to the latest
	/// splash.
	/// </summary>
	public static LoadSubLevelObject Splash;	// The splash, whose animation event loads the frontend
	/// <summary>
	/// Boot copies this only when it is not null, so it must be set before the first scene is
	/// built.
	/// </summary>
	public static string ServerURL;				// Where the game server answers, when not at the address the game names

	/// <summary>
	/// Call this once, before Host.LoadFirstScene: a second call would append a second set of
	/// scenes after the first.
	/// </summary>
	public static void Register()
	{
		Host.AddScene("Boot", Boot);
		Host.AddScene("Startup", Startup);
		Host.AddScene("Frontend", Frontend);
		// The game-start level: a straight row to the exit
		Host.AddScene("Level01", () => Level(new Vector3(3, 0, 0)));
		// The other levels: a row that turns left at its end, as many blocks on as the level's number
		for (int number = 2; number <= (int)GameMaster.CommonDefs.kNumLevels; number++)
		{
			// Declared inside the loop body so each lambda captures its own end. The for variable
			// number is a single shared variable, so lambdas reading it would all see its value
			// after the loop.
			Vector3 end = new Vector3(2, 0, number);
			Host.AddScene("Level" + number.ToString("00"), () => Level(new Vector3(2, 0, 0), end));
		}
		// Credits comes last, at index 3 plus the number of levels. Boot's CreditsLevelIndex of 23
		// matches this order with 20 levels.
		Host.AddScene("Credits", Credits);
	}

	// Steps frames until the condition holds; false when it never did within maxFrames
	public static bool RunUntil(System.Func<bool> condition, int maxFrames)
	{
		// The condition is checked before each step, so a condition that already holds returns at
		// once with no frame run. With maxFrames 0, only the final check runs.
		for (int frame = 0; frame < maxFrames; frame++)
		{
			if (condition())
				return true;
			Host.Step(FrameTime);
			// Gives other threads a millisecond between frames. The game clock still moves only by
			// FrameTime.
			System.Threading.Thread.Sleep(1);
		}
		return condition();
	}

	public static GameObject Make(string name, Transform parent = null, Vector3 position = default(Vector3))
	{
		GameObject go = new GameObject(name);
		// Parenting comes before the position, so position is local to the parent. With no parent,
		// position is in world space.
		go.transform.parent = parent;
		go.transform.localPosition = position;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}

	/// <summary>
	/// Each component gets a new GameObject of its own.
	/// </summary>
	public static T Add<T>(string name, Transform parent) where T : Component, new()
	{
		return Make(name, parent).AddComponent<T>();
	}

	public static Text Label(string name, Transform parent)
	{
		return Add<Text>(name, parent);
	}

	public static AudioClip Clip(string name)
	{
		// One second of mono sound at 44100 Hz, with no content.
		return AudioClip.Create(name, 44100, 1, 44100, false);
	}

	public static Material Mat(string name)
	{
		// Each call makes a new material, so two objects share one only if it is passed to both.
		return new Material(Shader.Find(name));
	}

	// Boot: the GameMaster object, kept for the whole game, and the UI prefabs it creates
	static void Boot()
	{
		GameObject go = Make("GameMaster");
		// The mixer is made with SFXVol and MusicVol exposed, so only those two parameters can be
		// set on it.
		go.AddComponent<SaveLoad>().MasterMixer = new AudioMixer("SFXVol", "MusicVol");
		go.AddComponent<SocialHandler>();
		go.AddComponent<Leaderboards>();
		DatabaseInterface database = go.AddComponent<DatabaseInterface>();
		if (ServerURL != null)
			database.ServerURL = ServerURL;
		UIAudioManager audio = go.AddComponent<UIAudioManager>();
		audio.SFXSoft = Clip("Soft");
		audio.SFXHard = Clip("Hard");
		audio.SFXBack = Clip("Back");
		audio.SFXExpand = Clip("Expand");
		audio.SFXBegin = Clip("Begin");

		GameMaster gm = go.AddComponent<GameMaster>();
		// Index is the scene index i + 3, because Boot, Startup and Frontend take 0 to 2. For
		// example, i = 0 is scene 3, Level01.
		gm.SavableLevels = new GameMaster.LevelInfo[(int)GameMaster.CommonDefs.kNumLevels];
		for (int i = 0; i < gm.SavableLevels.Length; i++)
		{
			// For example, i = 4 gives the name "Level 5".
			string name = i == 0 ? "Once upon a time..." : i == 1 ? "The first machine" : "Level " + (i + 1);
			gm.SavableLevels[i] = new GameMaster.LevelInfo { Name = name, Index = i + 3, MaxPoints = 50, MaxTime = 60 };
		}
		// The upgrades are listed in rising order of the points they cost: 20, 60 and 120.
		gm.Upgrades = new GameMaster.UpgradeInfo[] {
			new GameMaster.UpgradeInfo { Points = 20, Type = GameMaster.UpgradeType.kUpgradeSpeed },
			new GameMaster.UpgradeInfo { Points = 60, Type = GameMaster.UpgradeType.kUpgradeShield },
			new GameMaster.UpgradeInfo { Points = 120, Type = GameMaster.UpgradeType.kUpgradeSpeed },
		};
		gm.NumLevels = 20;
		gm.CreditsLevelIndex = 23;
		gm.LevelupMaterial = Mat("Levelup");
		gm.MixerSFXGroup = new AudioMixerGroup { name = "SFX" };
		gm.MixerMusicGroup = new AudioMixerGroup { name = "Music" };

		// Prefabs: active objects under an inactive holder, so only their clones run
		Transform prefabs = Make("Prefabs", go.transform).transform;
		// The holder is made inactive, so nothing under it is awoken or updated. The prefabs
		// themselves stay active, so their clones start active.
		prefabs.gameObject.SetActive(false);
		gm.InGameHUDPrefab = HUD("InGameHUD", prefabs, false);
		gm.PauseMenuPrefab = HUD("PauseMenu", prefabs, true);
		gm.ResultsScreenPrefab = Add<UIController>("ResultsScreen", prefabs).transform;
		gm.UpgradeScreenPrefab = Make("UpgradeScreen", prefabs).transform;

		// The intro's texts are its own children; BestTime sits under BestGroup.
		UILevelIntroController intro = Add<UILevelIntroController>("IntroScreen", prefabs);
		intro.Chapter = Label("Chapter", intro.transform);
		intro.Part = Label("Part", intro.transform);
		intro.LevelName = Label("LevelName", intro.transform);
		intro.TotalScore = Label("TotalScore", intro.transform);
		intro.BestGroup = Make("BestGroup", intro.transform);
		intro.BestTime = Label("BestTime", intro.BestGroup.transform);
		intro.TheCanvasGroup = intro.gameObject.AddComponent<CanvasGroup>();
		// The intro starts transparent. The example presses StartLevel only once alpha has reached
		// 1.
		intro.TheCanvasGroup.alpha = 0.0f;
		gm.IntroScreenPrefab = intro.transform;

		UIInfoController info = Add<UIInfoController>("InfoText", prefabs);
		info.InfoText = Label("Text", info.transform);
		gm.InfoTextPrefab = info.transform;

		UIGDMessageController message = Add<UIGDMessageController>("GDMessage", prefabs);
		message.GDMessage = Label("Message", message.transform);
		gm.GDMessagePrefab = message.transform;

		UIOptionsController options = Add<UIOptionsController>("OptionsScreen", prefabs);
		// By reflection, this fills every public Text and Slider field with a child named after
		// the field. Fields of any other type stay unset.
		foreach (FieldInfo field in typeof(UIOptionsController).GetFields())
		{
			if (field.FieldType == typeof(Text))
				field.SetValue(options, Label(field.Name, options.transform));
			else if (field.FieldType == typeof(Slider))
				field.SetValue(options, Add<Slider>(field.Name, options.transform));
		}
		gm.OptionsScreenPrefab = options.transform;
	}

	/// <summary>
	/// The pause menu gets score, level and next-upgrade labels. The in-game HUD gets a canvas
	/// group, a timer image and a touch slider instead. Each variant leaves the other's fields
	/// unset.
	/// </summary>
	static Transform HUD(string name, Transform prefabs, bool pauseMenu)
	{
		UIController hud = Add<UIController>(name, prefabs);
		hud.IsPauseMenu = pauseMenu;
		if (pauseMenu)
		{
			hud.Score = Label("Score", hud.transform);
			hud.Level = Label("Level", hud.transform);
			hud.NextUpgrade = Label("NextUpgrade", hud.transform);
		}
		else
		{
			hud.TheCanvasGroup = hud.gameObject.AddComponent<CanvasGroup>();
			hud.Timer = Add<Image>("Timer", hud.transform);
			hud.TouchSlider = Add<Slider>("TouchSlider", hud.transform);
		}
		return hud.transform;
	}

	static void Startup()
	{
		Splash = Add<LoadSubLevelObject>("Splash", null);
		// Names the next scene by its registered name.
		Splash.SubLevelToLoad = "Frontend";
	}

	static Camera MainCamera(Transform parent)
	{
		Camera cam = Add<Camera>("Main Camera", parent);
		// Camera.main looks up the camera tagged MainCamera.
		cam.tag = "MainCamera";
		cam.orthographic = true;
		return cam;
	}

	// Frontend: the clock picks the level, its handle is turned by touch
	static void Frontend()
	{
		GameObject level = LevelRoot();
		level.GetComponent<LevelManager>().AllowInGameInputAtStart = true;
		// The camera rig looks straight at the clock
		Rig(level, Quaternion.identity, Vector3.zero);
		GameObject root = Make("Frontend");

		ActionLevelObject clock = Add<ActionLevelObject>("Clock", root.transform);
		// ClockTurn is both the clip's name and its state name in the Animation. Because it is the
		// first clip added, it also becomes the default clip.
		clock.gameObject.AddComponent<Animation>().AddClip(new AnimationClip { name = "ClockTurn" }, "ClockTurn");
		clock.Type = ActionLevelObject.ActionType.Anim;
		clock.AnimScale = 10.0f;
		clock.Loops = false;

		InteractLevelObject handle = Add<InteractLevelObject>("Handle", root.transform);
		// The Interactable layer and the 4 by 4 by 1 box make the handle something a touch can
		// hit.
		handle.gameObject.layer = LayerMask.NameToLayer("Interactable");
		handle.gameObject.AddComponent<BoxCollider>().size = new Vector3(4, 4, 1);
		handle.MoveType = InteractLevelObject.MovableType.Rotatable;
		handle.RotateObject = handle.transform;
		handle.AllowMove = new Vector3(0, 0, 1);
		// Turning the handle drives the clock. The clock reports to the FrontendHandler assigned
		// to it below.
		handle.ActionObjects = new ActionLevelObject[] { clock };
		handle.SFXTurnHandle = Add<FadingAudio>("HandleSound", handle.transform);

		FrontendHandler frontend = root.AddComponent<FrontendHandler>();
		clock.FrontendHandler = frontend;
		frontend.AnimClock = clock;
		frontend.Handle = handle;
		frontend.ChapterText = Label("Chapter", root.transform);
		frontend.LevelText = Label("Level", root.transform);
		frontend.ScoreText = Label("Score", root.transform);
		frontend.UpgradeText = Label("Upgrade", root.transform);
		frontend.TimeObject = Make("Time", root.transform).transform;
		frontend.BestTime = Label("BestTime", frontend.TimeObject);
		frontend.FrontendGroup = root.AddComponent<CanvasGroup>();
		frontend.FrontendArrow = Make("Arrow", root.transform);

		Make("LevelInput").AddComponent<LevelInput>();
	}

	// A level: a path of walkable blocks from the origin, the last one the exit; the robot starts on the first
	public static GameObject Level(params Vector3[] path)
	{
		GameObject level = LevelRoot();
		// Each step moves at most one unit toward the next corner and places a block there.
		// Level01's path (3,0,0) gives blocks at x = 0, 1, 2 and 3. Level03's path goes on to
		// (2,0,1), (2,0,2) and (2,0,3). A corner equal to the current block adds nothing.
		// Positions are compared in world space while Make sets local ones; the two agree because
		// the level root sits at the origin.
		LevelObject block = Block(Vector3.zero, level.transform);
		foreach (Vector3 corner in path)
		{
			while (block.transform.position != corner)
				block = Block(Vector3.MoveTowards(block.transform.position, corner, 1.0f), level.transform);
		}
		block.IsExit = true;
		// Marks a point one unit above the exit block.
		Make("ExitDir", block.transform, Vector3.up);

		// The robot stands half a unit above the first block, at the origin.
		Robot(level.transform, new Vector3(0, 0.5f, 0));

		// An empty path has no last point, so Level needs at least one corner.
		Vector3 exit = path[path.Length - 1];
		// The magnet is a root object, not a child of the level.
		FlyingMagnet magnet = Add<FlyingMagnet>("FlyingMagnet", null);
		magnet.transform.position = new Vector3(0, 6, 0);
		magnet.AttachObj = Make("Attach", magnet.transform).transform;
		magnet.DropStart = Make("DropStart", level.transform, new Vector3(0, 6, 0)).transform;
		// The drop runs at a height of six, from above the origin to three units off in -x. The
		// exit rise goes from six to eight units above the exit block.
		magnet.DropFinish = Make("DropFinish", level.transform, new Vector3(-3, 6, 0)).transform;
		magnet.ExitStart = Make("ExitStart", level.transform, exit + new Vector3(0, 6, 0)).transform;
		magnet.ExitFinish = Make("ExitFinish", level.transform, exit + new Vector3(0, 8, 0)).transform;
		magnet.Anim = magnet.gameObject.AddComponent<Animator>();
		magnet.SFXDropingOff = Clip("MagnetDrop");

		// Gives the isometric rig the magnet's transform.
		Rig(level).FlyingMagnet = magnet.transform;
		Make("LevelInput").AddComponent<LevelInput>();
		return level;
	}

	// The level's root with its LevelManager and theme
	public static GameObject LevelRoot()
	{
		GameObject level = Make("Level");
		level.AddComponent<LevelManager>().Theme = Theme(level.transform);
		return level;
	}

	// The camera rig: an isometric view of the level, with its vignette
	public static GameManager Rig(GameObject level)
	{
		// Pitched 30 degrees and turned 45, looking at (1.5, 0, 0.5).
		return Rig(level, Quaternion.Euler(30, 45, 0), new Vector3(1.5f, 0, 0.5f));
	}

	// The camera rig, turned to the view given and looking at the target
	public static GameManager Rig(GameObject level, Quaternion view, Vector3 target)
	{
		GameObject rig = Make("GameManager");
		rig.transform.rotation = view;
		// The rig sits 15 units back along its own forward, so the target lies straight ahead.
		// With the Frontend's identity view, the rig ends up at (0, 0, -15).
		rig.transform.position = target - rig.transform.forward * 15.0f;
		MainCamera(rig.transform);
		GameObject vignette = Make("Vignette", rig.transform, new Vector3(0, 0, 1));
		// This needs the theme, so the level must come from LevelRoot. The vignette shares the
		// theme's material, and VignetteController writes _Wash and _Black to it each frame.
		vignette.AddComponent<MeshRenderer>().sharedMaterial = level.GetComponent<LevelManager>().Theme.Shaders.Vignette;
		vignette.AddComponent<VignetteController>();
		GameManager gm = rig.AddComponent<GameManager>();
		gm.LevelObj = level;
		rig.AddComponent<MotifPlayer>().SFXMofits = new AudioClip[] { Clip("Motif") };
		return gm;
	}

	public static LevelObject Block(Vector3 position, Transform level)
	{
		GameObject block = Make("Block", level, position);
		// The Walkable layer marks what the robot can stand on.
		block.layer = LayerMask.NameToLayer("Walkable");
		block.AddComponent<BoxCollider>();
		return block.AddComponent<LevelObject>();
	}

	public static PlayerScript Robot(Transform parent, Vector3 position)
	{
		GameObject go = Make("Robot", parent, position);
		go.tag = "Player";
		go.layer = LayerMask.NameToLayer("Character");
		// A turn of 90 degrees about y faces the robot along +x, the first run of every path.
		go.transform.rotation = Quaternion.Euler(0, 90, 0);
		BoxCollider box = go.AddComponent<BoxCollider>();
		// As a trigger, its overlaps with other colliders are reported as OnTriggerEnter.
		box.isTrigger = true;
		box.center = new Vector3(0, 0.3f, 0);
		box.size = new Vector3(0.4f, 0.4f, 0.4f);
		go.AddComponent<Animator>();
		PlayerScript robot = go.AddComponent<PlayerScript>();
		robot.PlayerObj = Make("Body", go.transform).transform;
		robot.PlayerExplodeObj = Make("Explosion", go.transform).transform;
		// The explosion and the shield start hidden.
		robot.PlayerExplodeObj.gameObject.SetActive(false);
		robot.Shadow = Make("Shadow", go.transform);
		robot.Shadow.AddComponent<MeshRenderer>().sharedMaterial = Mat("Shadow");
		robot.Shield = Make("Shield", go.transform);
		robot.Shield.SetActive(false);
		// What a tap on the robot hits
		GameObject touch = Make("Touch", go.transform);
		touch.layer = LayerMask.NameToLayer("Interactable");
		touch.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
		return robot;
	}

	// A theme with a blank material in every slot of its shader definitions
	static ThemeDefinition Theme(Transform level)
	{
		GameObject go = Make("Theme", level);
		ShaderDefinitions shaders = go.AddComponent<ShaderDefinitions>();
		// By reflection, every public Material field gets a new material named after the field.
		foreach (FieldInfo field in typeof(ShaderDefinitions).GetFields())
		{
			if (field.FieldType == typeof(Material))
				field.SetValue(shaders, Mat(field.Name));
		}
		ThemeDefinition theme = go.AddComponent<ThemeDefinition>();
		theme.Shaders = shaders;
		theme.ThemeMusic = Clip("ThemeMusic");
		theme.TexturePage = new Texture2D(256, 256);
		return theme;
	}

	static void Credits()
	{
		UICreditsController credits = Add<UICreditsController>("Credits", null);
		credits.Cred01 = Label("Cred01", credits.transform);
		credits.RedKite = Make("RedKite", credits.transform);
	}
}
