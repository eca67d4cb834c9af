// The start scene: the objects the engine player loads, made with the game's own classes, and the frame step.
using UnityEngine;

/// <summary>
/// Scene has two steps: Build makes the objects that need nothing from the server, and Frame
/// advances the engine and, once, adds the objects that need the server's binds.
/// </summary>
public static class Scene
{
	/// <summary>
	/// This flag stays false until the first frame in which ServerManager reports its binds loaded.
	/// It then keeps the deferred objects from being made a second time.
	/// </summary>
	static bool isScreenBuilt;

	/// <summary>
	/// Creates the scene's objects and loads level Main.
	/// </summary>
	public static void Build()
	{
		isScreenBuilt = false;
		Add<DialogManager>("DialogManager");
		Add<ServerManager>("ServerManager");
		Add<AD_AdMob>("AD_AdMob");
		Add<AD_AMoAdManager>("AD_AMoAdManager");
		Add<AD_Chartboost>("AD_Chartboost");
		Add<AdManager>("AdManager");
		Add<ReviewManager>("ReviewManager");
		Add<SNSManager>("SNSManager");
		Add<ExplainManager>("ExplainManager");
		Add<NotificationManager>("NotificationManager");
		Add<DataManager>("DataManager");
		Add<BackGroundManager>("BackGroundManager");
		Add<EnemyManager>("EnemyManager");
		Add<FilterManager>("FilterManager");
		Add<SceneCreator>("SceneCreator");
		Add<MainCameraSetting>("MainCamera");

		// The parent Indicator object holds two SpriteRenderer children, and only the background
		// child gets a BoxCollider2D.
		GameObject indicator = new GameObject("Indicator");
		Add<SpriteRenderer>("Indicator", indicator);
		Add<SpriteRenderer>("IndicatorBG", indicator).gameObject.AddComponent<BoxCollider2D>();
		indicator.AddComponent<Indicator>();

		SoundManager sound = Add<SoundManager>("SoundManager");
		// Clips gives one-second mono clips named by index, so BGM gets BGM0 and BGM1.
		sound.BGM = Clips("BGM", 2);
		sound.SE = Clips("SE", 4);
		sound.Voice = Clips("Voice", 2);

		PopupInit popup = Add<PopupInit>("Popup");
		popup.gameObject.AddComponent<SpriteRenderer>();
		Add<LinkTwitterBoost>("TwitterLink", popup.gameObject);

		// The BackApp object is created at the root, not under CARewardManager.
		Add<CARewardManager>("CARewardManager").Obj_BackApp = new GameObject("BackApp");
		Add<WeaponButton>("WeaponButton").weaponKey = "weapon1";
		Add<SpriteRenderer>("TitleScreen").gameObject.AddComponent<TitleScreen>();
		Add<OnAppIndicator>("OnAppIndicator");

		Application.LoadLevel("Main");
	}

	/// <summary>
	/// Runs one frame; the first screen and the objects whose Start reads binds are made once the server's
	/// binds are in.
	/// </summary>
	public static void Frame(float deltaTime)
	{
		EngineHost.Step(deltaTime);
		// This check runs every frame until the binds are in, so the screen appears on the first
		// frame after they arrive.
		if(!isScreenBuilt && ServerManager.instance.isServerInited)
		{
			isScreenBuilt = true;
			SceneCreator.Instance.CreateDirectories("ProdScene");
			GameObject shareIcon = Add<SpriteRenderer>("ShareIcon").gameObject;
			// Each icon gets its own child named Text carrying a TextMesh, and that child is
			// handed to the boost component.
			shareIcon.AddComponent<ShareBoost>().Text = Add<TextMesh>("Text", shareIcon).gameObject;
			GameObject reviewIcon = Add<SpriteRenderer>("ReviewIcon").gameObject;
			reviewIcon.AddComponent<ReviewBoost>().Text = Add<TextMesh>("Text", reviewIcon).gameObject;
			Add<CaptureScreenShotManager>("CaptureButton").CSButton = shareIcon;
		}
	}

	/// <summary>
	/// Add returns the component rather than the object, so callers can set its fields directly or
	/// reach the object through gameObject.
	/// </summary>
	static T Add<T>(string name, GameObject parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if(parent != null) go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	static AudioClip[] Clips(string name, int count)
	{
		AudioClip[] clips = new AudioClip[count];
		for(int i = 0; i < count; i++)
		{
			// The clip is 44100 samples long with one channel at 44100 Hz and no streaming, which
			// makes it one second of sound.
			clips[i] = AudioClip.Create(name + i, 44100, 1, 44100, false);
		}
		return clips;
	}
}
