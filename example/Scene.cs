/*
 * Builds the game's world in code. Start hands Build to Host as the level builder for two levels,
 * maps the layer name Blob to 8 and launches level 0. Build then creates the game state, music,
 * camera, goo, showroom, start platform, main jelly, generator, background and user interface, in
 * that order, filling each component's public fields by hand. The slides, the swing, the coin, the
 * wall, the crafter and the shared effect go through Host.Prefab and are handed to other
 * components as templates. GameState comes first because Music and Showroom read its saved values
 * in their Start.
 */
using System;
using UnityEngine;

/// <summary>
/// The game's scene, built in code with plain inspector values where the engine would load a scene file.
/// Effects, sounds and art are blank placeholders. Both levels are the same scene in another colour.
/// </summary>
public static class Scene
{
	public static void Start()
	{
		// Build is stored, not called here. It only tells level 0 (a Stone platform) from any
		// other level (Ice), which matches the count of 2.
		Host.buildLevel = Build;
		Host.levelCount = 2;
		// The layer must be registered before Launch runs Build, so that Jelly's
		// LayerMask.NameToLayer("Blob") gives 8.
		Host.layers["Blob"] = 8;
		Host.Launch(0);
	}

	static GameObject Make(string name, Transform parent, float x, float y)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		// Position is set after parenting, so x and y are local to the parent, or world
		// coordinates when the parent is null.
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component
	{
		return go.AddComponent<T>();
	}

	static AudioClip[] Sounds(string name)
	{
		// Each array holds one clip, so Music picks Random.Range(0, 1), which is always 0.
		return new AudioClip[] { new AudioClip(name) };
	}

	static GameObject Block(string name, Transform parent, float x, float y, float width, float height)
	{
		GameObject go = Make(name, parent, x, y);
		// The box is width by height by 1 deep, centred on the object: Block(..., 0, -0.25, 3,
		// 0.5) spans y -0.5 to 0.
		Add<BoxCollider>(go).size = new Vector3(width, height, 1f);
		Add<MeshRenderer>(go);
		return go;
	}

	static UILabel Label(string name, Transform parent, string text)
	{
		UILabel label = Add<UILabel>(Make(name, parent, 0f, 0f));
		label.text = text;
		return label;
	}

	static UIButton Button(string name, Transform parent, EventDelegate.Callback click)
	{
		GameObject go = Make(name, parent, 0f, 0f);
		// The UISprite gives the button a UIWidget, which Program.Visible needs before a button
		// can be clicked or listed.
		Add<UISprite>(go);
		UIButton button = Add<UIButton>(go);
		button.onClick.Add(new EventDelegate(click));
		return button;
	}

	/// <summary>A piece that slides in from one side (side -1: from the left) and may rise after it arrives.</summary>
	static GameObject Slide(string name, float side, float speed, int points, bool record)
	{
		GameObject root = new GameObject(name);
		// The block starts six units out on its side and moves against it: side -1 puts it at x -6
		// with direction +1, towards the middle.
		GameObject block = Block("Block", root.transform, 6f * side, 0f, 3f, 0.5f);
		Rigidbody body = Add<Rigidbody>(block);
		body.useGravity = false;
		// With no gravity and with Y, Z and rotation frozen, physics can move the block only along
		// x.
		body.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
		LinearMove move = Add<LinearMove>(block);
		move.height = 0.5f;
		move.points = points;
		move.camHeight = 1.5f;
		move.delayToNext = 0.4f;
		move.speed = speed;
		move.direction = -side;
		move.doneDistane = 1f;
		move.moveUpDistance = 2f;
		move.upSpeed = 1.5f;
		move.deathSpeedWhenUp = 2f;
		move.delayToNextWhenMoveUp = 0.3f;
		move.heightToNextWhenMoveUp = 2f;
		if (record)
		{
			// The marker is hidden until the piece that passes the old best activates it.
			GameObject marker = Block("Record", block.transform, 0f, 0.5f, 0.1f, 0.1f);
			Add<NewRecordObject>(marker);
			// Its collider is off, so the small box takes no part in collisions.
			marker.GetComponent<BoxCollider>().enabled = false;
			marker.renderer.enabled = false;
		}
		return Host.Prefab(root);
	}

	/// <summary>A plank that swings down about its end onto the jelly's height.</summary>
	static GameObject Swing(string name)
	{
		GameObject root = new GameObject(name);
		GameObject pivot = Make("Pivot", root.transform, -3f, 0f);
		// The pivot sits 3 to the left of the root and is turned 90 degrees, so the 3-long plank
		// placed 3 along it stands upright with its centre at (-3, 3). At targetAngle 0 it lies
		// flat with its centre at the root.
		pivot.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
		Block("Plank", pivot.transform, 3f, 0f, 3f, 0.5f);
		AngularMove move = Add<AngularMove>(pivot);
		move.height = 0.5f;
		move.points = 2;
		move.camHeight = 1.5f;
		move.delayToNext = 0.4f;
		move.speed = 60f;
		move.targetAngle = 0f;
		move.doneAngle = 10f;
		move.forbidden = new string[] { name };
		return Host.Prefab(root);
	}

	static Generator.Set Set(string name, bool inSequence, params GameObject[] prefabs)
	{
		Generator.Set set = new Generator.Set();
		set.name = name;
		set.prefabs = prefabs;
		set.inSequence = inSequence;
		set.spawnNumberMin = 2;
		set.spawnNumberMax = 4;
		set.recycleIn = 1;
		set.minDelay = 0.3f;
		set.maxDelay = 0.6f;
		return set;
	}

	static Generator.DifficultyLevel Level(string name, int priority, int count, float duration, params Generator.Set[] sets)
	{
		Generator.DifficultyLevel level = new Generator.DifficultyLevel();
		level.name = name;
		level.priority = priority;
		level.count = count;
		level.duration = duration;
		level.collectableUpTimeMin = 3f;
		level.collectableUpTimeMax = 6f;
		level.moveUpProbability = 0.3f;
		level.collectableProbablity = 0.6f;
		level.sets = sets;
		return level;
	}

	static void Build(int level)
	{
		// This single prefab is reused for every effect slot of all three skins below.
		GameObject effect = Host.Prefab(new GameObject("Effect"));
		Add<ParticleSystem>(effect);

		GameState state = Add<GameState>(new GameObject("GameState"));
		state.jellyCost = 100;
		state.headStartCost = 100;
		state.initialSupply = 100;

		Music music = Add<Music>(new GameObject("Music"));
		music.musicClips = Sounds("theme");
		music.craftingClips = Sounds("machine");

		GameObject cameraObject = Make("Main Camera", null, 0f, 2f);
		// Make placed the camera at (0, 2, 0); z -10 puts it in front of the z = 0 plane, which an
		// unrotated camera faces along +z.
		cameraObject.transform.localPosition = new Vector3(0f, 2f, -10f);
		Add<Camera>(cameraObject);
		CameraCtrl cameraCtrl = Add<CameraCtrl>(cameraObject);
		cameraCtrl.blendSpeed = 3f;
		cameraCtrl.maxOffsetFromAvatar = 4f;
		cameraCtrl.maxOffsetFromAvatarWhenDead = 10f;
		cameraCtrl.blendSpeedWhenDead = 1f;
		cameraCtrl.headUpBlendSpeed = 3f;

		// The goo starts at y -4, below the start platform's top at 0 and the jelly's centre at
		// 0.5.
		DeathSomething goo = Add<DeathSomething>(Make("Goo", null, 0f, -4f));
		goo.cameraOffsetMin = 0.5f;
		goo.cameraOffsetMax = 2.5f;
		goo.minDistance = 1f;
		goo.maxDistance = 6f;
		goo.minSpeed = 0.25f;
		goo.maxSpeed = 2f;
		goo.slowdownSpeed = 0.5f;

		Showroom showroom = Add<Showroom>(new GameObject("Showroom"));
		// Index 0, Green, is owned from the first launch under Showroom's rule; Pink and Blue must
		// be crafted.
		string[] colours = { "Green", "Pink", "Blue" };
		showroom.skins = new Showroom.Skin[colours.Length];
		for (int i = 0; i < colours.Length; i++)
		{
			Showroom.Skin skin = new Showroom.Skin();
			skin.name = colours[i];
			skin.material = new Material(colours[i]);
			skin.tail = skin.splash = skin.splash_middle = skin.death01 = skin.death03 = skin.death03_middle = effect;
			skin.coin01 = skin.coin02 = skin.coin02_middle = effect;
			showroom.skins[i] = skin;
		}
		showroom.platformMaterial = new Material(level == 0 ? "Stone" : "Ice");
		showroom.crafterPoint = Make("CrafterPoint", null, 0f, 1.5f).transform;
		showroom.crafterPrefab = Crafter();

		GameObject startPlatform = Block("StartPlatform", null, 0f, -0.25f, 3f, 0.5f);
		Add<StartPlatform>(startPlatform);

		// The jelly's centre at 0.5, with radius 0.5, rests exactly on the platform's top at y 0.
		Avatar avatar = Jelly("Jelly", null, 0f, 0.5f, false);

		Generator generator = Add<Generator>(new GameObject("Generator"));
		generator.newRecordMaterial = new Material("New record");
		generator.newRecord = Sounds("fanfare");
		generator.moveUpTimeMin = 5f;
		generator.moveUpTimeMax = 10f;
		generator.screenShotDelayMin = 2f;
		generator.screenShotDelayMax = 4f;
		GameObject coin = Host.Prefab(new GameObject("Coin"));
		Add<Collectable>(coin).amount = 5;
		SphereCollider coinCollider = Add<SphereCollider>(coin);
		// A trigger collider registers contact without blocking the jelly's movement.
		coinCollider.isTrigger = true;
		coinCollider.radius = 0.4f;
		Add<MeshRenderer>(coin);
		generator.collectable = coin;
		// The Flag variants carry a hidden record marker; the fast ones move at 4.5 instead of 3
		// and have points 2 instead of 1.
		GameObject left = Slide("SlideLeft", -1f, 3f, 1, false), right = Slide("SlideRight", 1f, 3f, 1, false);
		GameObject leftRecord = Slide("SlideLeftFlag", -1f, 3f, 1, true), rightRecord = Slide("SlideRightFlag", 1f, 3f, 1, true);
		GameObject fastLeft = Slide("FastLeft", -1f, 4.5f, 2, true), fastRight = Slide("FastRight", 1f, 4.5f, 2, true);
		GameObject swing = Swing("Swing");
		// The array is not in priority order: Expert, priority 5, comes first and Easy, priority
		// 0, second. Easy's Stairs set lists the left slide twice.
		generator.difficulty = new Generator.DifficultyLevel[]
		{
			Level("Expert", 5, 0, 1000f, Set("Fast", false, fastLeft, fastRight, swing)),
			Level("Easy", 0, 4, 20f, Set("Slides", false, left, right, leftRecord, rightRecord), Set("Stairs", true, left, right, left)),
			Level("Medium", 3, 6, 30f, Set("Fast", false, fastLeft, fastRight, swing), Set("Zigzag", true, fastRight, fastLeft)),
			Level("Hard", 4, 6, 30f, Set("Fast", false, fastLeft, fastRight, swing))
		};

		BackgroundGenerator background = Add<BackgroundGenerator>(Make("Background", null, 0f, -4f));
		GameObject wall = Host.Prefab(new GameObject("Wall"));
		wall.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
		Add<MeshFilter>(wall).sharedMesh = new Mesh();
		// A new Mesh has no vertices, so the bounds are set by hand. The -90 degree turn about x
		// turns the 8-unit z extent into height, so the wall stands 10 wide and 8 tall.
		wall.GetComponent<MeshFilter>().sharedMesh.bounds = new Bounds(Vector3.zero, new Vector3(10f, 0.1f, 8f));
		Add<MeshRenderer>(wall);
		background.prefabs = new GameObject[] { wall };

		UserInterface(avatar);
	}

	static Avatar Jelly(string name, Transform parent, float x, float y, bool showRoom)
	{
		GameObject go = Make(name, parent, x, y);
		go.layer = LayerMask.NameToLayer("Blob");
		Add<MeshRenderer>(go);
		Rigidbody body = Add<Rigidbody>(go);
		// The jelly is frozen on X and Z and in rotation, so physics moves it only up and down,
		// the opposite of the slides.
		body.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
		Add<SphereCollider>(go).radius = 0.5f;
		Avatar avatar = Add<Avatar>(go);
		avatar.mesh = Add<JellyMesh>(go);
		avatar.showRoom = showRoom;
		avatar.strength = 7f;
		avatar.deathSpeed = 1f;
		avatar.minAngle = 10f;
		avatar.stabilization = 1f;
		avatar.height = 0.5f;
		avatar.jumpAttemptDelay = 0.3f;
		avatar.useJumpEffect = true;
		avatar.landingSounds = Sounds("landing");
		avatar.jumpSounds = Sounds("jump");
		avatar.collectableSounds = Sounds("coin");
		avatar.deathSounds = Sounds("death");
		return avatar;
	}

	static GameObject Crafter()
	{
		GameObject root = new GameObject("Crafter");
		Crafter crafter = Add<Crafter>(root);
		crafter.moveDownTime = 1f;
		crafter.startOffset = 6f;
		crafter.fillTime = 2f;
		crafter.craftTime = 1.5f;
		crafter.beforeCraft = 0.3f;
		crafter.beforeJellySpawn = 0.3f;
		crafter.beforeGoUp = 1f;
		crafter.readyToPlayTime = 1f;
		crafter.moveUpAcceleration = 5f;
		crafter.destroyInTime = 2f;
		crafter.startSpeed = 0.5f;
		crafter.fillUpEffect = Make("Fill", root.transform, 0f, 0f);
		Add<ParticleSystem>(crafter.fillUpEffect);
		crafter.craftingEffect = Make("Sparks", root.transform, 0f, 0f);
		Add<ParticleSystem>(crafter.craftingEffect);
		crafter.rotaryPart = Make("Rotor", root.transform, 0f, 0.5f).transform;
		crafter.shakablePart = Make("Body", root.transform, 0f, 0f).transform;
		crafter.jellySpawnPoint = Make("SpawnPoint", root.transform, 0f, -0.6f).transform;
		// The crafter's own jelly is built in showroom mode under the spawn point and kept
		// inactive. Showroom.OnCrafterDone later takes it out of the crafter and marks it main.
		crafter.jelly = Jelly("NewJelly", crafter.jellySpawnPoint, 0f, 0f, true).gameObject;
		crafter.jelly.SetActive(false);
		crafter.shake = new Crafter.ShakeData();
		crafter.shake.amplitudeMin = 0.05f;
		crafter.shake.amplitudeMax = 0.1f;
		crafter.shake.sensivity = 5f;
		crafter.shake.frequency = 10f;
		crafter.shake.rotationAmplitude = 0.02f;
		crafter.shake.fadeoutPercent = 0.5f;
		crafter.rotation = new Crafter.RotationData();
		crafter.rotation.maxSpeed = 360f;
		crafter.rotation.acceleration = 180f;
		crafter.rotation.fadeoutPercent = 0.5f;
		return Host.Prefab(root);
	}

	static void UserInterface(Avatar avatar)
	{
		GameObject uiObject = new GameObject("UI");
		IngameUI ui = Add<IngameUI>(uiObject);
		Transform root = uiObject.transform;
		ui.tapSounds = Sounds("tap");
		ui.headStartWaitTime = 3f;
		ui.finishDelay = 1.5f;
		ui.fadeOutTime = ui.fadeInTime = 0.3f;
		ui.fastFadeOutTime = ui.fastFadeInTime = 0.15f;
		ui.prestartFogDistance = 50f;
		ui.fogBlendSpeed = ui.fogBlendSpeedBack = 1f;

		// The object names given below are what Program's click command matches, so renaming one
		// changes the command that reaches it.
		ui.preStartUI = Make("Menu", root, 0f, 0f);
		Transform menu = ui.preStartUI.transform;
		ui.playObject = Label("Play", menu, "Tap to play").gameObject;
		// The UI's methods become the click callbacks, so the IngameUI component must exist before
		// any button is made.
		ui.unlockObject = Button("Unlock", menu, ui.OnUnlock).gameObject;
		ui.unlockCost = Label("UnlockCost", ui.unlockObject.transform, "");
		ui.hasSmthToCraft = new GameObject[] { Label("CraftHint", menu, "New jelly!").gameObject };
		Button("Leaderboards", menu, ui.OnLeaderboards);
		Button("Rate", menu, ui.OnRate);
		ui.muteSound = Button("Sounds", menu, ui.OnSounds);
		ui.muteMusic = Button("Music", menu, ui.OnMusic);
		ui.bottomButtonsAds = new GameObject[] { Button("NoAds", menu, ui.OnNoAds).gameObject, Button("RestoreIAPs", menu, ui.OnRestoreIAPs).gameObject };
		ui.bottomButtonsNoAds = new GameObject[] { Label("AdsOff", menu, "No ads").gameObject };

		ui.craftUI = Make("Coins", root, 0f, 0f);
		ui.collectables = Label("Collectables", ui.craftUI.transform, "");

		ui.runningUI = Make("Running", root, 0f, 0f);
		Transform running = ui.runningUI.transform;
		UILabel score = Label("Score", running, "0");
		Add<Scores>(score.gameObject).label = score;
		Button("Pause", running, ui.OnPause);
		Button("RestartIngame", running, ui.OnRestartIngame);
		ui.headStartBtn = Button("HeadStart", running, ui.OnHeadStart).gameObject;
		ui.headStartCost = Label("HeadStartCost", ui.headStartBtn.transform, "");
		ui.headStartCount = Label("HeadStartCount", ui.headStartBtn.transform, "");

		ui.finishUI = Make("Finish", root, 0f, 1f);
		Transform finish = ui.finishUI.transform;
		ui.bestScoreText = Label("BestText", finish, "");
		ui.finishScores = Label("FinishScore", finish, "");
		ui.highScores = Label("BestScore", finish, "");
		Button("Restart", finish, ui.OnRestart);
		Button("Home", finish, ui.OnHome);
		ui.shareBtn = Button("Share", finish, ui.OnShare).gameObject;
		ui.shareScores = Label("ShareScore", ui.shareBtn.transform, "");
		UITexture picture = Add<UITexture>(Make("Preview", ui.shareBtn.transform, 0f, 0f));
		// The preview is a UITexture with its own UIButton under Share. Screenshot.preview points
		// at it, so the score picture appears there and the screen command prints its size.
		Add<UIButton>(picture.gameObject).onClick.Add(new EventDelegate(ui.OnPreview));

		ui.pauseCountdown = Label("Countdown", Make("PauseUI", root, 0f, 0f).transform, "");
		Button("Resume", ui.pauseCountdown.transform, ui.OnResume);
		// Resume is a child of the countdown, so deactivating the countdown also hides Resume
		// until the countdown is shown again.
		ui.pauseCountdown.gameObject.SetActive(false);

		Screenshot screenshot = Add<Screenshot>(new GameObject("Screenshot"));
		screenshot.preview = picture;
		// Screenshot cuts this 80-pixel strip into ten glyphs of 80 / 10 = 8 by 12 pixels. Every
		// pixel is white, so a score of 42 patches two white 8 by 12 blocks at x 8 and 16, y 8.
		screenshot.digits = new Texture2D(80, 12);
		screenshot.digits.SetPixels(0, 0, 80, 12, Fill(80 * 12, Color.white));
	}

	static Color[] Fill(int count, Color colour)
	{
		Color[] pixels = new Color[count];
		for (int i = 0; i < count; i++)
			pixels[i] = colour;
		return pixels;
	}
}
