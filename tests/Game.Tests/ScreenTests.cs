/*
 * Builds the game through GameRun and checks screen switching in SceneCreator, sprite loading by
 * hierarchy path, sound channels, the loading indicator and the network error shown when the
 * server or its tables fail. The sprite test writes a small PNG into the data folder before Start,
 * and the deep-scene step points Resources.root at a temporary folder. The last test calls
 * EngineHost.Reset and Scene.Build directly, so it can aim the game at an unreachable port or at a
 * server that has only bind.csv.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

/// <summary>
/// Screens, sprites, sound, indicator and title.
/// </summary>
public class ScreenTests
{
	[Fact]
	public void ScreensAreBuiltFromTheListCachedReactivatedAndDestroyed()
	{
		Start();
		Run(1.1f);
		SceneCreator creator = SceneCreator.Instance;
		GameObject prod = creator.nowScene;
		Assert.Equal("ProdScene", prod.name);
		// After 1.1 s on the first screen the interstitial counter is 1.
		Assert.Equal(1, Global.interstitial_cnt);
		Assert.NotNull(prod.transform.Find("Field").Find("Enemy"));
		Assert.Equal(2, prod.transform.childCount);
		Transform common = GameObject.Find("CommonScene").transform;
		Assert.Equal(new[] { "Header", "Footer" }, common.Cast<Transform>().Select(t => t.name));
		Assert.Equal(2, common.Find("Footer").childCount);
		Assert.Null(GameObject.Find("HierarchyList"));
		Assert.False(Indicator.instance.isUse);

		// Mode 1 deactivates the current screen and keeps it, so switching back reuses the same
		// object. The switch resets interstitial_cnt to 0 and shows a trans_inter.
		creator.CreateDirectories("PurchaseScene", 1);
		GameObject purchase = creator.nowScene;
		Assert.False(prod.activeSelf);
		Assert.NotNull(purchase.transform.Find("Share").Find("ShareBoard"));
		creator.CreateDirectories("ProdScene", 1);
		Assert.Same(prod, creator.nowScene);
		Assert.True(prod.activeSelf);
		Assert.False(purchase.activeSelf);
		Assert.Equal(0, Global.interstitial_cnt);
		Assert.Equal("trans_inter", AdManager.ins.interstitial_type);

		// Mode 2 destroys the screen being left. Destruction lands on the next frame, which is why
		// Run(0.05f) comes before the check; the == null test relies on Unity's equality for
		// destroyed objects.
		creator.CreateDirectories("PurchaseScene", 2);
		Assert.Same(purchase, creator.nowScene);
		Run(0.05f);
		Assert.True(prod == null);
		// Rebuilding must not duplicate the shared Footer.
		Assert.Single(GameObject.Find("CommonScene").transform.Cast<Transform>(), t => t.name == "Footer");
		creator.CreateDirectories("ProdScene", 1);
		Assert.NotSame(prod, creator.nowScene);
		Assert.NotNull(creator.nowScene.transform.Find("Field").Find("Enemy"));

		// dirList names the folders and the one prefab to create under a temporary resource root.
		// Resources.root is restored in finally so later tests load from the default root.
		string res = Directory.CreateTempSubdirectory("res").FullName;
		Directory.CreateDirectory(res + "/DeepScene/A/B");
		File.WriteAllText(res + "/DeepScene/A/B/Leaf.prefab", "");
		creator.dirList = new TextAsset("DeepScene/A\nDeepScene/A/B\nDeepScene/A/B/Leaf.prefab");
		Resources.root = res;
		try { creator.CreateDirectories("DeepScene", 1); }
		finally { Resources.root = null; }
		Assert.NotNull(creator.nowScene.transform.Find("A").Find("B").Find("Leaf"));
	}

	[Fact]
	public void SpritesComeFromTheHierarchyPathWithTheirCollider()
	{
		string dir = Directory.CreateTempSubdirectory("game").FullName;
		// A minimal PNG header: the signature, then the big-endian width ending at byte 19 (4) and
		// height ending at byte 23 (2).
		byte[] png = new byte[24];
		new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }.CopyTo(png, 0);
		png[19] = 4;
		png[23] = 2;
		Directory.CreateDirectory(dir + "/Img/ProdScene/Field");
		File.WriteAllBytes(dir + "/Img/ProdScene/Field/Character.png", png);
		Start(dir);
		Run(0.2f);

		Transform field = SceneCreator.Instance.nowScene.transform.Find("Field");
		SpriteSetting character = field.Find("Character").GetComponent<SpriteSetting>();
		Assert.Equal("ProdScene/Field/Character.png", character.path);
		Assert.Equal(4, character.GetComponent<SpriteRenderer>().sprite.texture.width);
		Assert.Equal(new Vector2(4, 2), character.GetComponent<BoxCollider2D>().size);
		// Enemy has no image file under the path, so its sprite stays null.
		Assert.Null(field.Find("Enemy").GetComponent<SpriteRenderer>().sprite);

		// The sprite path follows the parent chain. After Star is moved under Title and frames
		// run, the path reads Title/Star.png.
		GameObject star = new GameObject("Star");
		star.AddComponent<SpriteRenderer>();
		SpriteSetting child = star.AddComponent<SpriteSetting>();
		GameObject title = new GameObject("Title");
		title.AddComponent<SpriteRenderer>();
		title.AddComponent<SpriteSetting>();
		star.transform.parent = title.transform;
		Run(0.1f);
		Assert.Equal("Title/Star.png", child.path);
	}

	[Fact]
	public void SoundPlaysOnSixteenChannelsWithVolumeAndMute()
	{
		Start();
		SoundManager sound = SoundManager.Instance;
		AudioSource[] sources = sound.gameObject.GetComponents<AudioSource>();
		// 17 sound-effect calls on 16 channels leave 16 playing; 3 voices and one BGM are added.
		for(int i = 0; i < 17; i++) sound.PlaySE(1);
		for(int i = 0; i < 3; i++) sound.PlayVoice(0);
		sound.PlayBGM(1);
		sound.PlayBGM(5);
		Assert.Equal(1 + 16 + 3, sources.Count(s => s.isPlaying));
		Assert.Same(sound.BGM[1], sources[0].clip);

		sound.volume.Mute = true;
		sound.volume.SE = 0.3f;
		Run(0.05f);
		Assert.All(sources, s => Assert.True(s.mute));
		// Source 1 is a sound-effect channel that takes the 0.3 SE volume, while source 17 plays a
		// voice and stays at 1.
		Assert.Equal(0.3f, sources[1].volume);
		Assert.Equal(1f, sources[17].volume);
		// After 1.1 s only the BGM is still playing.
		Run(1.1f);
		Assert.Equal(1, sources.Count(s => s.isPlaying));
		sound.StopBGM();
		Assert.Null(sources[0].clip);
	}

	[Fact]
	public void TheIndicatorAnimatesWhileShownAndHidesByItself()
	{
		Start();
		Transform indicator = Indicator.instance.transform;
		SpriteRenderer spinner = indicator.Find("Indicator").GetComponent<SpriteRenderer>();
		// Eight samples 0.15 s apart cover 1.2 s of the 2 s display, with at least 6 distinct
		// frames; after one more second, 2.2 s in all, both the spinner and its blocking collider
		// are off.
		FilterManager.Instance.ShowIndicator(2f);
		Sprite[] frames = new Sprite[8];
		for(int i = 0; i < 8; i++)
		{
			Run(0.15f);
			frames[i] = spinner.sprite;
		}
		Assert.True(spinner.enabled);
		Assert.True(indicator.Find("IndicatorBG").GetComponent<Collider2D>().enabled);
		Assert.True(frames.Distinct().Count() >= 6);
		Run(1f);
		Assert.False(spinner.enabled);
		Assert.False(indicator.Find("IndicatorBG").GetComponent<Collider2D>().enabled);
	}

	[Fact]
	public void AServerThatCantBeReachedOrTablesThatCantLoadShowTheNetworkError()
	{
		EngineHost.Reset();
		System.Environment.SetEnvironmentVariable("GAME_SERVER_PORT", "1");
		Scene.Build();
		Until(() => Submit("接続エラー"));
		Assert.False(ServerManager.instance.isServerInited);

		// The server serves only bind.csv, so it can be reached but the tables can't load:
		// tableProd stays null and no title screen appears even 2.1 s later.
		string dir = Directory.CreateTempSubdirectory("server").FullName;
		File.Copy(GameServer.GameServer.FindDataDir() + "/bind.csv", dir + "/bind.csv");
		EngineHost.Reset();
		GameServer.GameServer server = StartServer(dir);
		Application.persistentDataPath = Directory.CreateTempSubdirectory("game").FullName;
		Scene.Build();
		Until(() => Submit("接続エラー"));
		Assert.Null(DM.tableProd);
		Run(2.1f);
		Assert.False(DM.isLoadedAll);
		Assert.Null(GameObject.Find("TitleScreen"));
		server.Stop();
	}
}
