/*
 * Exercises the data helpers: the XML config and input-binding managers, the WWW download manager,
 * the reference-counted texture cache, resource paths with a remote directory listing, and the
 * translation manager. Each test starts with Play.Fresh() and writes its files under
 * Helpers002.Folder(). Downloads and frames are driven by Play.Until and Host.Frame(s), so each
 * result is checked only after the awaited event or frame count. Png makes tiny image files whose
 * header sizes set each texture's cache cost, and Manager<T> builds a component pointed at one XML
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Landenor.Helpers;
using UnityEngine;
using Xunit;
using IOFile = System.IO.File;
using Location = Landenor.Helpers.Resources.Location;
using Res = Landenor.Helpers.Resources;

namespace Tests
{
	public class HelpersConfig
	{
		public string name;
		public List<int> values;
	}

	public class HelpersConfigManager : UnityGenericConfigManager<HelpersConfig>
	{
	}

	public class HelpersDataTests
	{
		static string Png(string folder, string name, int width, int height)
		{
			byte[] png = new byte[33];
			new byte[] { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52 }.CopyTo(png, 0);
			BitConverter.GetBytes(width).Reverse().ToArray().CopyTo(png, 16);
			BitConverter.GetBytes(height).Reverse().ToArray().CopyTo(png, 20);
			string path = Path.Combine(folder, name);
			IOFile.WriteAllBytes(path, png);
			return "file://" + path;
		}

		/// <summary>
		/// Adds T to a new GameObject named after the type and sets its resourceLocation and
		/// xmlFilename by reflection. GetField(string) finds only public fields, so a T without
		/// both public fields fails with a null reference before any read or write.
		/// </summary>
		static T Manager<T>(string xmlPath) where T : MonoBehaviour
		{
			T manager = new GameObject(typeof(T).Name).AddComponent<T>();
			typeof(T).GetField("resourceLocation").SetValue(manager, Location.StreamingAssets);
			typeof(T).GetField("xmlFilename").SetValue(manager, xmlPath);
			return manager;
		}

		[Fact]
		public void ConfigManager_WritesXmlThenReadsItBack()
		{
			Play.Fresh();
			string path = Path.Combine(Helpers002.Folder(), "config.xml");
			var writer = Manager<HelpersConfigManager>(path);
			writer.datas = new HelpersConfig { name = "planets", values = new List<int> { 1, 2 } };
			writer.Write();
			// Checks the written layout as well: the element comes after a newline and a tab, not
			// only with the right value.
			Assert.Contains("\n\t<name>planets</name>", IOFile.ReadAllText(path));
			var reader = Manager<HelpersConfigManager>(path);
			reader.Read();
			Assert.Equal("planets", reader.datas.name);
			Assert.Equal(new[] { 1, 2 }, reader.datas.values);
		}

		[Fact]
		public void InputsManager_BindingsFromXmlGiveAxesAndButtons()
		{
			Play.Fresh();
			string path = Path.Combine(Helpers002.Folder(), "inputs.xml");
			IOFile.WriteAllText(path, @"<InputsConfig xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""><inputs>
<InputBinding xsi:type=""InputBindingUnityInput"" name=""Horizontal"" invert=""true"" unityInputName=""Horizontal""/>
<InputBinding xsi:type=""InputBindingUnity"" name=""Vertical"" gravity=""1"" sensitivity=""1"" positiveButton=""UpArrow"" negativeButton=""DownArrow"" altPositiveButton=""W"" altNegativeButton=""S""/>
<InputBinding xsi:type=""InputBindingUnity"" name=""Vertical"" sensitivity=""1"" positiveButton=""Keypad8""/>
</inputs></InputsConfig>");
			Manager<InputsManager>(path).Read();
			// With 0.25 s frames and sensitivity 1, two frames with W held give 0.5 on Vertical,
			// and the engine's Horizontal value of 0.5 comes back as -0.5 through invert.
			Host.frameTime = 0.25f;
			try
			{
				Host.SetKey(KeyCode.W, true);
				Host.SetAxis("Horizontal", 0.5f);
				Host.Frames(2);
				Assert.Equal(0.5f, InputsBinder.GetAxis("Vertical"));
				Assert.Equal(-0.5f, InputsBinder.GetAxis("Horizontal"));
				Assert.True(InputsBinder.GetButton("Vertical"));
				Host.SetKey(KeyCode.Keypad8, true);
				Host.Frames(2);
				Assert.Equal(1.0f, InputsBinder.GetAxis("Vertical"));
				Host.SetKey(KeyCode.W, false);
				Host.SetKey(KeyCode.Keypad8, false);
				// GetButtonUp is asserted right after the keys go up, before any frame runs.
				Assert.True(InputsBinder.GetButtonUp("Vertical"));
				Host.Frames(3);
				// The W binding has gravity 1, so three 0.25 s frames bring it down from 1.0: 1.0
				// - 3 * 0.25 = 0.25.
				Assert.Equal(0.25f, InputsBinder.GetAxis("Vertical"));
				Assert.Throws<KeyNotFoundException>(() => InputsBinder.GetAxis("Jump"));
			}
			finally
			{
				// Puts frameTime back to 0.02 even when an assert above fails, since the value is
				// shared with later tests.
				Host.frameTime = 0.02f;
			}
		}

		[Fact]
		public void WWWLoaderManager_OneDownloadPerUrlAndCancel()
		{
			Play.Fresh();
			string url = "file://" + Path.Combine(Helpers002.Folder(), "a.txt");
			IOFile.WriteAllText(url.Substring(7), "content");
			var texts = new List<string>();
			// Both loads name the same URL while the first is still downloading, so the second is
			// refused with the warning asserted below, and its callback never runs, even after
			// five more frames.
			WWWLoaderManager.Instance.Load(url, loader => texts.Add(loader.www.text));
			WWWLoaderManager.Instance.Load(url, loader => texts.Add("second"));
			Play.Until(() => texts.Count > 0);
			Host.Frames(5);
			Assert.Equal(new[] { "content" }, texts);
			Assert.Contains("[Warning] Helpers.WWWLoaderManager.Load() Already downloading resource from " + url + ", in progress ...", Host.log);

			// A load cancelled at once still downloads, as the second success line in the log
			// shows, but its callback is never called. Waiting for that line keeps the next Load
			// out of the already-downloading case.
			WWWLoaderManager.Instance.Load(url, loader => texts.Add("cancelled"));
			WWWLoaderManager.Instance.Cancel(url);
			Play.Until(() => Host.log.Count(l => l.Contains("Successfully downloaded")) == 2);
			WWWLoaderManager.Instance.Load(url, loader => texts.Add(loader.www.error ?? "again"));
			Play.Until(() => texts.Count > 1);
			Assert.Equal(new[] { "content", "again" }, texts);
		}

		[Fact]
		public void Texture2DCache_CountsReferencesAndEvictsReleasedLruUnderQuota()
		{
			Play.Fresh();
			string folder = Helpers002.Folder();
			string[] urls = { Png(folder, "1.png", 64, 64), Png(folder, "2.png", 64, 64), Png(folder, "3.png", 64, 64) };
			Texture2DCacheManager cache = Texture2DCacheManager.Instance;
			cache.quota = 46;
			var events = new List<string>();
			WWWLoaderManagerWithCache.OnResourceStateChanged changed = (url, resource, loaded) => events.Add(url.Substring(url.Length - 5) + (loaded ? " loaded" : " unloaded"));
			object owner = new object();
			foreach(string url in urls)
			{
				cache.AddRef(url, owner, changed, cache.resourceImplementation);
				cache.Load(url, changed);
				Play.Until(() => events.Count(e => e.EndsWith(" loaded")) == Array.IndexOf(urls, url) + 1);
				Host.Frame();
			}
			Assert.Equal(63, cache.cacheSize); // 64x64 ARGB32 with mipmaps: 64*64*4*4/3/1024 = 21 KB each, over quota but all referenced
			// Touching 1.png makes it more recent than 2.png, so once both are released 2.png is
			// the least recently used.
			cache.Touch(urls[0]);
			cache.Release(urls[1], owner);
			cache.Release(urls[0], owner);

			events.Clear();
			// 4.png costs 32*32*4*4/3/1024 = 5 KB, bringing the total to 68. Dropping released
			// 2.png leaves 47, still over 46, so released 1.png goes too, leaving 21 + 5 = 26.
			// Both unload events come before the new texture's loaded event.
			string url4 = Png(folder, "4.png", 32, 32);
			cache.AddRef(url4, owner, changed, cache.resourceImplementation);
			cache.Load(url4, changed);
			Play.Until(() => events.Contains("4.png loaded"));
			Assert.Equal(new[] { "2.png unloaded", "1.png unloaded", "4.png loaded" }, events);
			Assert.Equal(21 + 5, cache.cacheSize);

			events.Clear();
			cache.Load(urls[2], changed);
			Assert.Equal(new[] { "3.png loaded" }, events);
			cache.Release(url4, owner);
			// flushNow makes the next frame drop released 4.png even though 26 KB is under the
			// quota.
			cache.flushNow = true;
			Host.Frame();
			Assert.Equal(new[] { "3.png loaded", "4.png unloaded" }, events);
			Assert.Equal(21, cache.cacheSize);
		}

		[Fact]
		public void Texture2DCache_CancelAfterTheLoadKeepsTheCachedTexture()
		{
			Play.Fresh();
			string url = Png(Helpers002.Folder(), "1.png", 64, 64);
			Texture2DCacheManager cache = Texture2DCacheManager.Instance;
			cache.quota = 1000;
			var events = new List<object>();
			WWWLoaderManagerWithCache.OnResourceStateChanged changed = (u, resource, loaded) => events.Add(loaded ? resource : null);
			cache.AddRef(url, this, changed, cache.resourceImplementation);
			cache.Load(url, changed);
			Play.Until(() => events.Count == 1);
			// Cancelling after the texture has arrived leaves it cached: the next Load reports it
			// at once, with no frame, and hands back the same object.
			cache.Cancel(url);
			cache.Load(url, changed);
			Assert.Equal(2, events.Count);
			Assert.Same(events[0], events[1]);
			Host.Frames(3);
			Assert.Equal(21, cache.cacheSize);
			cache.Touch(events[0]);
		}

		[Fact]
		public void Texture2DCache_FlushWhileDownloadingKeepsTheDownload()
		{
			Play.Fresh();
			string url = Png(Helpers002.Folder(), "big.png", 128, 128);
			Texture2DCacheManager cache = Texture2DCacheManager.Instance;
			cache.quota = 1000;
			var events = new List<bool>();
			object owner = new object();
			cache.AddRef(url, owner, (u, r, loaded) => events.Add(loaded), cache.resourceImplementation);
			cache.Load(url, (u, r, loaded) => { });
			// The only reference is released and a flush is requested before any frame runs. The
			// download is still expected to finish, report loaded through the AddRef callback and
			// count 128*128*4*4/3/1024 = 85 KB, with no error logged.
			cache.Release(url, owner);
			cache.flushNow = true;
			Play.Until(() => events.Count > 0);
			Assert.Equal(new[] { true }, events);
			Assert.Equal(85, cache.cacheSize);
			Assert.DoesNotContain(Host.log, l => l.StartsWith("[Error]"));
		}

		[Fact]
		public void Resources_PathsAndRemoteDirectoryListing()
		{
			Play.Fresh();
			Assert.Equal("file://" + Application.streamingAssetsPath + "/db.xml", Res.GetWWWFileResourceLocation("db.xml", Location.StreamingAssets));
			Assert.Equal("file://" + Application.dataPath + "/../db.xml", Res.GetWWWFileResourceLocation("db.xml", Location.OutOfUnityPackage));
			Assert.Equal(Application.dataPath + "/../db.xml", Res.GetPathnameResourceLocation("db.xml", Location.OutOfUnityPackage));

			string root = Helpers002.Folder();
			Directory.CreateDirectory(Path.Combine(root, "images", "thumbs"));
			// b.jpg is written before a.jpg, so the expected listing shows names sorted rather
			// than in creation order, the subfolder marked by a trailing slash and entries joined
			// by newlines with none at the end.
			IOFile.WriteAllText(Path.Combine(root, "images", "b.jpg"), "");
			IOFile.WriteAllText(Path.Combine(root, "images", "a.jpg"), "");
			using(DirectoryListingServer server = new DirectoryListingServer(root))
			{
				string listing = null;
				Res.GetDistantDirectoryContentList(server.url, "images", loader => listing = loader.www.text);
				Play.Until(() => listing != null);
				Assert.Equal("a.jpg\nb.jpg\nthumbs/", listing);
			}
		}

		[Fact]
		public void UnityTranslationManager_ReadsTheTranslationsIntoItsTranslator()
		{
			Play.Fresh();
			string path = Path.Combine(Helpers002.Folder(), "fr.xml");
			IOFile.WriteAllText(path, "<TranslationConfig language=\"fr\"><Translation key=\"welcome\">Bienvenue</Translation><Translation key=\"planet\">Planète</Translation></TranslationConfig>");
			UnityTranslationManager manager = Manager<UnityTranslationManager>(path);
			manager.Read();
			Assert.Equal("fr", manager.translator.config.language);
			Assert.Equal(new[] { "welcome=Bienvenue", "planet=Planète" }, manager.translator.config.translations.Select(t => t.key + "=" + t.text));
		}
	}
}
