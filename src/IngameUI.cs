/*
 * Drives the in-game menus through a start, run, pause and finish cycle. It keeps one live
 * instance in the static This so that static members can be called from elsewhere, and it exposes
 * isRunning to the moving objects. Taps arrive through OnPress or the space bar and go to
 * HandleTap, which starts the run or passes presses to the avatar. Update counts down the
 * head-start window, the pause countdown in real time and the delay before the finish screen.
 * Panels are shown and hidden by tweening their widget alpha, and SetFadeOut also disables any
 * buttons.
 */
using UnityEngine;

public class IngameUI : MonoBehaviour {

	/// <summary>
	/// This is set in OnEnable, so the static accessors fail until an instance has been enabled.
	/// </summary>
	private static IngameUI This;

	public AudioClip[] tapSounds;
	public GameObject[] bottomButtonsAds;
	public GameObject[] bottomButtonsNoAds;
	public GameObject preStartUI;
	public GameObject runningUI;
	public GameObject finishUI;
	public GameObject craftUI;
	public GameObject playObject;
	public GameObject unlockObject;
	public GameObject[] hasSmthToCraft;
	public UILabel bestScoreText;

	public float headStartWaitTime;

	public float finishDelay;
	public float fadeOutTime;
	public float fadeInTime;
	public float fastFadeOutTime;
	public float fastFadeInTime;

	public UILabel finishScores;
	public UILabel highScores;
	public UILabel shareScores;
	public GameObject shareBtn;

	private Vector3 initialShareRotation;
	private Vector3 initialPosition;
	private bool preview;

	public UILabel pauseCountdown;

	public UILabel collectables;
	public UIButton muteSound;
	public UIButton muteMusic;
	public UILabel unlockCost;
	public GameObject headStartBtn;
	public UILabel headStartCost;
	public UILabel headStartCount;

	private float headStartDisableTime = -1f;

	public float prestartFogDistance;
	public float fogBlendSpeed;
	public float fogBlendSpeedBack;
	private float originalFogDistance;
	private float targetFogDistance;
	private float targetFogBlendSpeed;

	private bool paused = false;
	private bool waitForHeadStart = false;
	private bool started = false;

	private bool finished = false;

	public int sameSceneRepeatCount = 3;

	private float countDownTime = -1f;
	private float finishTime = -1f;
	
	private float startTime = -1f;
	private float startedAt;
	private float prevRealtimeTime;
	private int targetCollectables;

	private int usedHeadStarts;
	private int usedHeadStartsPerSession;

	private bool lastCanPlay;

	public static float startedTime { get { return This.startedAt; } }

	/// <summary>
	/// True only while the run has started, is not paused, is not finished and is not waiting for
	/// the head-start window to close.
	/// </summary>
	public static bool isRunning { get { return !This.paused && This.started && !This.finished && !This.waitForHeadStart; } }
	public static bool hasStarted { get { return This.started; } }

	void OnEnable() {
		This = this;
		Time.timeScale = 1f;
		originalFogDistance = RenderSettings.fogEndDistance;
		prevRealtimeTime = Time.realtimeSinceStartup;
	}

	public static void OnCollectablesUpdated() {
		float scale = This.collectables.transform.localScale.x;
		iTween.ShakeScale(This.collectables.gameObject, new Vector3(scale * 0.25f, scale * 0.25f, scale * 0.25f), 0.2f);
	}

	public static void OnAdsStateChanged(bool ads) {
		foreach (GameObject go in This.bottomButtonsAds) go.SetActive(ads);
		foreach (GameObject go in This.bottomButtonsNoAds) go.SetActive(!ads);

		// These hide panels that should not show at this moment, because the loops above may have
		// just reactivated some of their buttons.
		if (hasStarted) This.SetFadeOut(This.preStartUI.GetComponentsInChildren<UIWidget>(), 0f);
		if (!This.finished) This.SetFadeOut(This.finishUI.GetComponentsInChildren<UIWidget>(), 0f);
	}

	void Start() {
		// Taps from the menu are ignored for 0.2 s after the scene starts, as checked in
		// HandleTap.
		startTime = Time.time + 0.2f;
		lastCanPlay = Showroom.canPlay;

		unlockCost.text = GameState.This.jellyCost.ToString();
		headStartCost.text = GameState.This.headStartCost.ToString();
		headStartCount.text = GameState.This.maxHeadStarts.ToString();

		OnAdsStateChanged(GameState.ads);

		playObject.SetActive(true);
		if (!lastCanPlay) SetFadeOut(playObject.GetComponentsInChildren<UIWidget>(), 0f);
		unlockObject.SetActive(true);
		SetFadeOut(unlockObject.GetComponentsInChildren<UIWidget>(), 0f);
		preStartUI.SetActive(true);
		if (!Showroom.canPlay) SetFadeOut(preStartUI.GetComponentsInChildren<UIWidget>(), 0f);
		runningUI.SetActive(true);
		craftUI.SetActive(true);
		finishUI.SetActive(true);

		SetFadeOut(runningUI.GetComponentsInChildren<UIWidget>(), 0f);
		SetFadeOut(finishUI.GetComponentsInChildren<UIWidget>(), 0f);

		// While crafting, targetCollectables holds the balance after the cost has been paid.
		// Update blends the displayed count toward it.
		if (Showroom.crafting) targetCollectables = GameState.collectables - GameState.This.jellyCost;

		UICamera.fallThrough = this.gameObject;

		Avatar.onDeath += OnDeath;


		targetFogDistance = originalFogDistance;
		targetFogBlendSpeed = fogBlendSpeed;
		RenderSettings.fogEndDistance = prestartFogDistance;

		// When the scene is entered from a restart rather than the menu, the game starts at once
		// with no tap.
		if (!GameState.inMenu) HandleTap();
	}

	void OnDestroy() {
		Avatar.onDeath -= OnDeath;
	}

	private void OnDeath() {

		// OnGameEnded returning true selects the new-best text and shakes the high-score label.
		// Otherwise the current-score label is shaken.
		if (GameState.OnGameEnded()) {
			bestScoreText.text = Localization.Get("new best score");
			float scale = highScores.transform.localScale.x;
			iTween.ShakeScale(highScores.gameObject, new Vector3(scale * 0.25f, scale * 0.25f, scale * 0.25f), 1.1f);
		} else {
			bestScoreText.text = Localization.Get("best score");
			float scale = finishScores.transform.localScale.x;
			iTween.ShakeScale(finishScores.gameObject, new Vector3(scale * 0.25f, scale * 0.25f, scale * 0.25f), 1.1f);
		}

		shareScores.text = Scores.current.ToString();

		Screenshot.PatchWithScore();

		// The finish screen appears only once Update has counted this delay down.
		This.finishTime = This.finishDelay;
	}
	
	public void OnPause() {
		paused = true;
		countDownTime = -1f;

		// A time scale of zero freezes scaled time. That is why the resume countdown in Update
		// uses realtimeSinceStartup instead.
		Time.timeScale = 0f;

		if (started && !finished) {
			SetFadeOut(runningUI.GetComponentsInChildren<UIWidget>(), 0f);
			SetFadeOut(craftUI.GetComponentsInChildren<UIWidget>(), 0f);
			if (pauseCountdown != null) {
				pauseCountdown.gameObject.SetActive(true);
				pauseCountdown.text = 3.ToString();
			}
		}
	}

	public void OnResume() {
		// The realtime baseline is reset so that time spent paused is not counted as a single
		// large step.
		prevRealtimeTime = Time.realtimeSinceStartup;

		// A run in progress gets a 3 second countdown. In the menu or after the finish, the
		// countdown is 0, so play resumes on the next Update.
		if (started && !finished) countDownTime = 3f;
		else countDownTime = 0f;
	}

	public void OnHome() {
		Music.PlayCommonSound(tapSounds, 1f);

		Time.timeScale = 1f;
		GameState.inMenu = true;
		GameState.playedThisLevel = 0;
		Application.LoadLevel(0);
	}

	public void OnRestart() {
		Time.timeScale = 1f;

		Music.PlayCommonSound(tapSounds, 1f);
		GameState.playedThisLevel++;

		int newLevel = Application.loadedLevel;
		// Random.Range(-1, 1) on ints returns -1 or 0, so the check adds 0 or 1 to the count. With
		// sameSceneRepeatCount 3, the scene changes after the second or third consecutive play.
		// The current level is added to the history before filtering, so it can only be picked
		// again right after the history is cleared.
		if (Application.levelCount > 1 && (GameState.playedThisLevel - Random.Range(-1, 1)) >= sameSceneRepeatCount) {
			GameState.lastPlayedLevels.Add(newLevel);
			// Once the history holds as many entries as there are levels, it is emptied so that
			// some level always remains to choose from.
			if (GameState.lastPlayedLevels.Count >= Application.levelCount) GameState.lastPlayedLevels.Clear();
			GameState.playedThisLevel = 0;
			var levels = new System.Collections.Generic.List<int>(Application.levelCount - 1);
			for (int i = 0; i < Application.levelCount; i++) {
				bool allowed = true;
				for (int j = 0; j < GameState.lastPlayedLevels.Count; j++) {
					if (i == GameState.lastPlayedLevels[j]) {
						allowed = false;
						break;
					}
				}
				if (allowed) levels.Add(i);
			}

			newLevel = levels[Random.Range(0, levels.Count)];
		}
		Application.LoadLevel(newLevel);
		// Interstitial ads are preloaded when the end counter reaches its limit or sits at 1.
		if (GameState.This.currentEndToShowAd == GameState.This.endsToShowAd) {
			Ads.LoadNewInterstitial();
		}
		if (GameState.This.currentEndToShowAd == 1) {
			Ads.LoadIfWasntLoaded();
		}

	}

	public void OnRestartIngame() {
		Time.timeScale = 1f;
		Application.LoadLevel(Application.loadedLevel);
	}

	public void OnUnlock() {
		Music.PlayCommonSound(tapSounds, 1f);

		Showroom.SpawnRandom();

		if (Showroom.crafting) targetCollectables = GameState.collectables - GameState.This.jellyCost;

		OnSelectAvatar();

		SetFadeOut(preStartUI.GetComponentsInChildren<UIWidget>(), fastFadeOutTime);
	}

	public void OnHeadStart() {
		// usedHeadStarts also counts the head starts that were ruled out when the run began.
		if (usedHeadStarts >= GameState.This.maxHeadStarts) return;
		Music.PlayCommonSound(tapSounds, 1f);

		DeathSomething.HeadStart(true);
		StartPlatform.HeadStart();

		GameState.collectables -= GameState.This.headStartCost;

		usedHeadStarts++;
		usedHeadStartsPerSession++;

		// Each use reopens the head-start window for the full wait time.
		headStartDisableTime = headStartWaitTime;
	}
	
	void OnPress (bool isDown) {
		if (paused || Showroom.crafting || !GameState.isInited) return;

		// Before the run starts, a press begins a showroom drag. A release that did not end a real
		// drag starts the game, but only if the selected avatar is playable.
		if (started) {
			if (isDown) HandleTap();
		} else {
			if (isDown) Showroom.StartDrag();
			else if (!Showroom.EndDrag() && Showroom.canPlay) HandleTap();
		}
	}

	void OnDrag(Vector2 delta) {
		if (paused || Showroom.crafting || !GameState.isInited) return;

		if (!started) Showroom.OnDrag();
	}

	public static void OnCraftingDone() {
		This.SetFadeIn(This.preStartUI.GetComponentsInChildren<UIWidget>(), This.fadeInTime);
		This.SetFadeOut(This.unlockObject.GetComponentsInChildren<UIWidget>(), 0f);

		GameState.collectables -= GameState.This.jellyCost;

		GameState.OnNewAvatar();
	}

	public static void OnSelectAvatar() {
		This.OnSelectAvatarImpl();
	}

	void OnSelectAvatarImpl() {
		if (Showroom.canPlay) {
			SetFadeOut(unlockObject.GetComponentsInChildren<UIWidget>(), fastFadeOutTime);
			SetFadeIn(playObject.GetComponentsInChildren<UIWidget>(), fastFadeInTime);
			Analytics.OnBtn("OnSelectAvatar");
		} else {
			SetFadeOut(playObject.GetComponentsInChildren<UIWidget>(), fastFadeOutTime);
			SetFadeIn(unlockObject.GetComponentsInChildren<UIWidget>(), fastFadeInTime);

			var btn = unlockObject.GetComponentInChildren<UIButton>();
			btn.isEnabled = Showroom.canUnlockNow;

			Analytics.OnTryToCraft();
		}

		lastCanPlay = Showroom.canPlay;
	}

	void HandleTap() {
		if (preview) {
			OnPreview();
			return;
		}

		if (GameState.inMenu) {
			// A negative startTime means Start has not run yet.
			if (startTime < 0f) return;
			if (Time.time < startTime) return;
		}

		if (!StartPlatform.hasDone) {
			return;
		}

		// A tap while the head-start window is open closes it instead of jumping. Setting the
		// timer to 0.001 makes the next Update's decrement go negative, which hides the button.
		if (headStartDisableTime >= 0f) {
			headStartDisableTime = 0.001f;

			return;
		}

		if (!started) {
			this.started = true;
			this.paused = false;
			this.finished = false;
			Time.timeScale = 1f;

			headStartBtn.SetActive(true);
			Showroom.OnGameStarted();
			GameState.OnGameStarted();

			usedHeadStarts = 0;
			
			// Head starts are marked as used when the high score or balance is too low. With
			// maxHeadStarts 3, slot 0 is marked if the high score is below 40 or the balance is
			// below 3 times the cost, slot 1 if below 30 or 2 times the cost, and slot 2 if below
			// 20 or 1 times the cost. A high score of 35 with a large balance therefore leaves 2
			// head starts.
			for (int i = 0; i < GameState.This.maxHeadStarts; i++) {
				int minScore = (GameState.This.maxHeadStarts - i + 1) * 10;
				if (GameState.highscore < minScore || GameState.collectables < (GameState.This.maxHeadStarts - i) * GameState.This.headStartCost) usedHeadStarts++;
			}
			usedHeadStartsPerSession = 0;
			// The level generator is held back until the head-start window closes and the start
			// platform has finished, as checked in Update.
			waitForHeadStart = true;
			CameraCtrl.HeadStart(true);

			headStartDisableTime = headStartWaitTime;

			if (GameState.inMenu) {
				SetFadeOut(preStartUI.GetComponentsInChildren<UIWidget>(), fadeOutTime);
				SetFadeIn(runningUI.GetComponentsInChildren<UIWidget>(), fastFadeInTime);
			} else {
				SetFadeIn(runningUI.GetComponentsInChildren<UIWidget>(), 0f);
				preStartUI.SetActive(false);
			}
			if (usedHeadStarts < GameState.This.maxHeadStarts) {
				SetFadeIn(headStartBtn.GetComponentsInChildren<UIWidget>(), 0f);
			} else {
				SetFadeOut(headStartBtn.GetComponentsInChildren<UIWidget>(), 0f);
			}

			finishTime = -1f;

			startedAt = Time.time;

			GameState.inMenu = false;

			// The share button's pose is recorded here so that OnPreview can return it later.
			initialShareRotation = shareBtn.transform.rotation.eulerAngles;
			initialPosition = shareBtn.transform.position;
		} else {
			Avatar.OnPress(true);
		}
	}
	
	void OnApplicationPause(bool pause) {
		if (pause && !paused) this.OnPause();
		else if (!pause && paused) this.OnResume();
	}

	void SetFadeOut(UIWidget[] widgets, float time) {
		foreach (var w in widgets) {
			UIButton btn = w.GetComponent<UIButton>();
			if (btn != null) btn.isEnabled = false;
			TweenAlpha.Begin(w.gameObject, time, 0f);
		}
	}
	
	void SetFadeIn(UIWidget[] widgets, float time) {
		foreach (var w in widgets) {
			TweenAlpha.Begin(w.gameObject, time, 1f);
			UIButton btn = w.GetComponent<UIButton>();
			if (btn != null) {
				// The alpha is read before the button is enabled and written back after, so the
				// tween just started keeps its starting value.
				float alpha = w.alpha;
				btn.isEnabled = true;
				w.alpha = alpha;
			}
		}
	}

	void Update() {
		foreach (var go in hasSmthToCraft) {
			go.SetActive(Showroom.canUnlockNow && Showroom.hasSmthToCraft);
		}

		if (!isRunning) {
			if (muteSound != null) muteSound.normalSprite = GameState.muteSounds ? "main_icon_sound_off" : "main_icon_sound_on";
			if (muteMusic != null) muteMusic.normalSprite = GameState.muteMusic ? "main_icon_music_off" : "main_icon_music_on";
		}

		if (collectables != null) {
			// The shown count blends by fill progress. For example, a balance of 100, a cost of 30
			// and progress 0.5 show 85.
			if (Showroom.crafting) collectables.text = ((int) Mathf.Lerp(targetCollectables, GameState.collectables, Showroom.fillProgress)).ToString();
			else collectables.text = GameState.collectables.ToString();
		}

		if (!paused && started && !finished) {
			if (headStartDisableTime >= 0f) {
				headStartDisableTime -= Time.deltaTime;
				
				headStartCount.text = (GameState.This.maxHeadStarts - usedHeadStarts).ToString();

				// The window closes when the player can no longer afford a head start, has none
				// left, or the timer has run out. Analytics is told how many were used this
				// session.
				if (GameState.collectables < GameState.This.headStartCost || usedHeadStarts >= GameState.This.maxHeadStarts || headStartDisableTime < 0f) {
					Analytics.OnHeadStart(usedHeadStartsPerSession);

					headStartDisableTime = -1f;
					SetFadeOut(headStartBtn.GetComponentsInChildren<UIWidget>(), fastFadeOutTime);
				}
			} else if (waitForHeadStart && StartPlatform.hasDone) {
				CameraCtrl.HeadStart(false);
				DeathSomething.HeadStart(false);
				Generator.OnGameStarted(StartPlatform.targetPos, StartPlatform.ahead);
				waitForHeadStart = false;
			}
		}

		float dtRealtime = Time.realtimeSinceStartup - prevRealtimeTime;
		prevRealtimeTime = Time.realtimeSinceStartup;

		if (paused) {
			if (countDownTime >= 0f) {
				countDownTime -= dtRealtime;
				if (pauseCountdown != null) {
					// The label counts down 2 and then 1. The game resumes as soon as less than 1
					// second remains, so a 3 second countdown lasts about 2 real seconds.
					int number = Mathf.FloorToInt(countDownTime);
					if (number > 0) pauseCountdown.text = number.ToString();
				}

				if (countDownTime < 1f) {
					if (started && !finished) {
						SetFadeIn(runningUI.GetComponentsInChildren<UIWidget>(), 0f);
						SetFadeIn(craftUI.GetComponentsInChildren<UIWidget>(), 0f);
						// The head-start button stays hidden unless its window is still open.
						if (headStartDisableTime < 0f) {
							SetFadeOut(headStartBtn.GetComponentsInChildren<UIWidget>(), 0f);
						}
					}

					if (pauseCountdown != null) pauseCountdown.gameObject.SetActive(false);

					paused = false;
					Time.timeScale = 1f;
				}

			}
		} else {
			if (started) RenderSettings.fogEndDistance = Mathf.Lerp(RenderSettings.fogEndDistance, targetFogDistance, targetFogBlendSpeed * Time.deltaTime);

			if (Input.GetKeyDown(KeyCode.Space)) OnPress(true);
			if (Input.GetKeyUp(KeyCode.Space)) OnPress(false);

			if (finishTime >= 0f) {
				targetFogDistance = prestartFogDistance;
				targetFogBlendSpeed = fogBlendSpeedBack;
				// Dividing by timeScale makes the finish delay count unscaled seconds.
				finishTime -= Time.deltaTime / Time.timeScale;
				if (finishTime < 0f) {
					SetFadeOut(runningUI.GetComponentsInChildren<UIWidget>(), fadeOutTime);
					SetFadeIn(finishUI.GetComponentsInChildren<UIWidget>(), fadeInTime);
					this.finished = true;
					finishScores.text = Scores.current.ToString();
					highScores.text = GameState.highscore.ToString();
				}
			}
		}
	}

	public void OnLeaderboards() {
		Music.PlayCommonSound(tapSounds, 1f);
		GameState.ShowLeaderboards();
		Analytics.OnBtn("OnLeaderboards");
	}

	public void OnSounds() {
		GameState.muteSounds = !GameState.muteSounds;
		Music.PlayCommonSound(tapSounds, 1f);
		Analytics.OnBtn("OnSounds");
	}

	public void OnMusic() {
		Music.PlayCommonSound(tapSounds, 1f);
		GameState.muteMusic = !GameState.muteMusic;
		Analytics.OnBtn("OnMusic");
	}

	public void OnRate() {
		Music.PlayCommonSound(tapSounds, 1f);
		AndroidNativeUtility.OpenAppRatingPage("https://play.google.com/store/apps/details?id=com.telbetor.jellyjump");
		Analytics.OnBtn("OnRate");
	}

	public void OnShare() {
		Music.PlayCommonSound(tapSounds, 1f);

		string s = Localization.Get("share_text1");
		s = s + " " + Scores.current + " ";
		s += Localization.Get("share_text2");
		s += " https://play.google.com/store/apps/details?id=com.telbetor.jellyjump";

		AndroidSocialGate.StartShareIntent(Localization.Get("share_title"), s, Screenshot.lastCapture, string.Empty);
		Analytics.OnBtn("OnShare");
	}

	public void OnPreview() {
		// This toggles the share button between its normal pose and an enlarged view, 4 times
		// larger, unrotated and raised above its parent. Depths from 20 upward draw the preview
		// above other widgets, and depths from 0 restore the normal order.
		if (preview) {
			UITexture[] textures = shareBtn.GetComponentsInChildren<UITexture>();
			int depth = 0;
			foreach (var tex in textures) {
				tex.depth = depth++;
			}
			
			iTween.RotateTo(shareBtn, initialShareRotation, 0.1f);
			iTween.ScaleTo(shareBtn, new Vector3(1f, 1f, 1f), 0.1f);
			iTween.MoveTo(shareBtn, initialPosition, 0.1f);
		} else {
			UITexture[] textures = shareBtn.GetComponentsInChildren<UITexture>();
			int depth = 20;
			foreach (var tex in textures) {
				tex.depth = depth++;
			}
			
			iTween.RotateTo(shareBtn, Vector3.zero, 0.1f);
			iTween.ScaleTo(shareBtn, new Vector3(4f, 4f, 4f), 0.1f);
			iTween.MoveTo(shareBtn, shareBtn.transform.parent.position + Vector3.up * 0.08f, 0.1f);

			Analytics.OnBtn("OnPreview");
		}
		
		preview = !preview;
	}

	public void OnNoAds() {
		Music.PlayCommonSound(tapSounds, 1f);
		IAPs.RemoveAds();
		Analytics.OnBtn("OnNoAds");
	}

	public void OnRestoreIAPs() {
		Music.PlayCommonSound(tapSounds, 1f);
		IAPs.RestoreIAPs();
		Analytics.OnBtn("OnRestoreIAPs");
	}
}
