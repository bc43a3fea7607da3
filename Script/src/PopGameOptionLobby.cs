/*
 * Lets the player adjust audio volumes, push-notification preferences, nickname and grid display,
 * and graphics quality, and persists them through ExtendPlayerPrefs. LoadGameOption reads the
 * stored values into static fields and engine settings, Start copies them into the toggles, and
 * the UI handlers write changes straight back to those statics, AudioLive and QualitySettings.
 * OnDestroy then saves everything, so the values that LoadGameOption reads are the ones the last
 * popup left. Slider handlers stay inactive until DelayInit has run, which Pop schedules through
 * Init.
 */
using UnityEngine;
using fastJSON;

public class PopGameOptionLobby : A2X_PopupBase
{
	public UISlider _bgmSlider;
	public UISlider _sfxSlider;
	public UISlider _sfxVoice;
	public UIToggle _togEventPush;
	public UIToggle _togGamePush;
	public UIToggle _togNickName;
	public UIToggle _togGrid;
	public UIToggle _togNightPush;
	public UIToggle _toghigh;
	public UIToggle _togMid;
	public UIToggle _togLow;
	public UILabel _version;

	bool _isInited;

	/// <summary>
	/// Process-wide option values that other code can read; they double as defaults in
	/// LoadGameOption and are written back in OnDestroy.
	/// </summary>
	public static bool enableEventPush = true;
	public static bool enableNightPush = true;
	public static bool showNickName = true;
	public static bool showGrid = false;

	public static void LoadGameOption()
	{
		// The current static value is passed as the fallback, so a missing key keeps the field's
		// initializer value (for example, showGrid stays false).
		enableEventPush = ExtendPlayerPrefs.GetBool("enableEventPush", enableEventPush);
		enableNightPush = ExtendPlayerPrefs.GetBool("enableNightPush", enableNightPush);
		showNickName = ExtendPlayerPrefs.GetBool("showNickName", showNickName);
		showGrid = ExtendPlayerPrefs.GetBool("showGrid", showGrid);

		// The two log switches are only loaded here; this popup never saves them, so they default
		// to false unless set elsewhere.
		BattleStateTool.systemLog = ExtendPlayerPrefs.GetBool("BattleLog", false);
		A2XPacketLog.systemLog = ExtendPlayerPrefs.GetBool("PacketLog", false);

		// The stored int is cast back to QualityLevel, matching the (int) cast used when OnDestroy
		// saves it; with no saved value the level becomes 1.
		QualitySettings.currentLevel = (QualityLevel)ExtendPlayerPrefs.GetInt("QualitySettings", 1);
	}

	public static void Pop(MonoBehaviour under = null)
	{
        // Init is called right after the popup is added, so the DelayInit timer starts before
        // Start runs.
        PopGameOptionLobby pop = AddUI<PopGameOptionLobby>("Prefabs/In_Asset/NGUI/Lobby/PopGameOptionLobbyAndroid", false);
		pop.Init();
		if (under != null)
		{
			// Raises the popup's panel depth one step above the caller's panel so it draws on top.
			UI_Utill.SetPanelDepthUp(under.gameObject, pop.gameObject, 1, true);
		}
	}

	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
		// Mirrors the static options into the toggles; only the UI changes here, and the values
		// are written back by the toggle handlers.
		_togEventPush.value = enableEventPush;
		_togNickName.value = showNickName;
		_togGrid.value = showGrid;
		
		// Exactly one quality toggle is checked: Simple checks _toghigh, Fast checks _togMid, and
		// any other level checks _togLow.
		if (QualitySettings.currentLevel == QualityLevel.Simple)
		{
			_toghigh.value = true;
			_togMid.value = false;
			_togLow.value = false;
		}
		else if (QualitySettings.currentLevel == QualityLevel.Fast)
		{
			_toghigh.value = false;
			_togMid.value = true;
			_togLow.value = false;
		}
		else
		{
			_toghigh.value = false;
			_togMid.value = false;
			_togLow.value = true;
		}
		// The night toggle is inverted: checked means night push is disabled, and
		// OnToggleNightPush inverts it back.
		_togNightPush.value = !enableNightPush;
	}

	override protected void OnDestroy()
	{
		base.OnDestroy();
		
		// Audio settings are saved from AudioLive rather than from the sliders, so any mute state
		// changed by the click handlers is kept too.
		ExtendPlayerPrefs.SetBool("bgm", AudioLive.muteBgm);
		ExtendPlayerPrefs.SetBool("sfx", AudioLive.muteSfx);
		ExtendPlayerPrefs.SetBool("voice", AudioLive.muteVoice);

		ExtendPlayerPrefs.SetFloat("bgm_vol", AudioLive.bgmVolume);
		ExtendPlayerPrefs.SetFloat("sfx_vol", AudioLive.fxVolume);
		ExtendPlayerPrefs.SetFloat("voice_vol", AudioLive.voiceVolume);
		ExtendPlayerPrefs.SetBool("enableEventPush", enableEventPush);
		ExtendPlayerPrefs.SetBool("enableNightPush", enableNightPush);
		ExtendPlayerPrefs.SetBool("showNickName", showNickName);
		ExtendPlayerPrefs.SetBool("showGrid", showGrid);
		ExtendPlayerPrefs.SetInt("QualitySettings", (int)QualitySettings.currentLevel);
	}

	public void Init()
	{
		// Setup waits a short delay; until DelayInit has set the sliders, the click and slider
		// handlers return early, so slider values set up by the prefab or by DelayInit do not
		// overwrite the stored volumes.
		DelayedCall.delayCall(0.01f, DelayInit);
	}

	void DelayInit()
	{
		// Copies the live volumes into the sliders before _isInited is set, so the change events
		// these assignments may raise are ignored by the handlers.
		_bgmSlider.value = AudioLive.bgmVolume;
		_sfxSlider.value = AudioLive.fxVolume;
		_sfxVoice.value = AudioLive.voiceVolume;

		_isInited = true;

		int bundleControlBuild = ExtendPlayerPrefs.GetInt("BundleControlBuild", 0);
		// Builds the displayed build string as date_buildNumber_bundleBuild, with the bundle part
		// 0 when no value has been stored.
		string version = string.Format("{0}_{1}_{2}", EditedBuildOption.ApkBuildDate, GameSetting.ApkBuildNumber, bundleControlBuild);
		// The version label is optional; Unity's object truth test skips it when it is unassigned.
		if (_version)
		{
			_version.text = LocalizeManager.Translate("KEY_FormatType1", "Build Number", version);
		}
	}

	public void OnClickBgm()
	{
		if (!_isInited)
		{
			return;
		}
		// Flips only the mute flag; the stored volume is left as it is.
		AudioLive.muteBgm = !AudioLive.muteBgm;
	}

	public void OnClickSfx()
	{
		if (!_isInited)
		{
			return;
		}
		AudioLive.muteSfx = !AudioLive.muteSfx;
	}

	void UpdateButtonState(UIButton btn, bool value)
	{
		if (value)
		{
			btn.normalSprite = "icon_volume_up";
			btn.GetComponent<UISprite>().spriteName = "icon_volume_up";
		}
		else
		{
			btn.normalSprite = "icon_mute";
			btn.GetComponent<UISprite>().spriteName = "icon_mute";
		}
	}

	public void OnBgmValueChange()
	{
		if (!_isInited)
		{
			return;
		}

		// A slider at 0 counts as muted and any positive value unmutes; for example, 0.35 unmutes
		// and sets the volume to 0.35, while 0 mutes and still stores a volume of 0.
		if (_bgmSlider.value == 0)
		{
			AudioLive.muteBgm = true;
		}
		else
		{
			AudioLive.muteBgm = false;
		}
		AudioLive.bgmVolume = _bgmSlider.value;
	}

	public void OnSfxValueChange()
	{
		if (!_isInited)
		{
			return;
		}

		if (_sfxSlider.value == 0)
		{
			AudioLive.muteSfx = true;
		}
		else
		{
			AudioLive.muteSfx = false;
		}
		AudioLive.fxVolume = _sfxSlider.value;
		// Plays a sample effect after the new volume is set so the player hears the chosen level.
		AudioLive.PlayFxMusic("UI_EXPbar", false);
	}

	public void OnVoiceValueChange()
	{
		if (!_isInited)
		{
			return;
		}

		if (_sfxVoice.value == 0)
		{
			AudioLive.muteVoice = true;
		}
		else
		{
			AudioLive.muteVoice = false;
		}
		AudioLive.voiceVolume = _sfxVoice.value;

		// Plays a sample voice at the new volume, mirroring the effect preview.
		AudioLive.PlayVoice("UI_EXPbar", true);
	}

	public void OnToggleEventPush()
	{
		enableEventPush = UIToggle.current.value;
	}

	public void OnToggleGameInfoPush()
	{
	}

	public void OnToggleHideGrid()
	{
		showGrid = UIToggle.current.value;
	}

	public void OnToggleHideNickName()
	{
		showNickName = UIToggle.current.value;
        // Applies the new nickname visibility at once through Show instead of waiting for the next
        // load.
        HasParent<CActor, Label_Nickname>.Show(showNickName);
	}

	public void OnToggleHigh()
	{
		// Acts only when this toggle becomes checked, since unchecking the previously selected
		// quality toggle also calls these handlers; the bloom filter is refreshed after the level
		// changes.
		if (UIToggle.current.value)
		{
			QualitySettings.currentLevel = QualityLevel.Simple;
			PlayerControlManager.UpdateBloomFilter();
		}
	}

	public void OnToggleMid()
	{
		if (UIToggle.current.value)
		{
			QualitySettings.currentLevel = QualityLevel.Fast;
			PlayerControlManager.UpdateBloomFilter();
		}
	}

	public void OnToggleLow()
	{
		if (UIToggle.current.value)
		{
			QualitySettings.currentLevel = QualityLevel.Fastest;
			PlayerControlManager.UpdateBloomFilter();
		}
	}

	public void OnToggleNightPush()
	{
		// Stores the inverse of the toggle, matching the inverted display set in Start.
		enableNightPush = !UIToggle.current.value;
	}
}
