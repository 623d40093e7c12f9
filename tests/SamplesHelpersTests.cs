/*
 * Exercises the older helper classes directly, outside any scene: string, XML, time,
 * transform-tree and component helpers, a config manager and a reference-counted cache that reads
 * through WWW, and several singleton variants. Tests that add components also call Play.Fresh, so
 * singleton instances and static caches from earlier tests are gone. Reads finish in the
 * background, so those tests run frames with Play.Until and take their results from the callbacks
 * they pass in.
 */
using System;
using System.IO;
using ConfigManagerSample;
using HelpersResources;
using UnityEngine;
using Xunit;
using IOFile = System.IO.File;
using Location = Landenor.Helpers.Resources.Location;

namespace Tests
{
	public class OldSingletonA : MonoBehaviour { }
	public class OldSingletonB : MonoBehaviour { }
	public class OldSingletonC : MonoBehaviour { }

	// The older helper copies kept in 003 (HelpersString, XmlStringSerializer, GenericConfigManager, HelpersTime,
	// HelpersTransform, HelpersComponent, HelpersResources, HelpersUnityDesignPatterns).
	public class SamplesHelpersTests
	{
		/// <summary>
		/// Smallest resource adapter the cache accepts: the resource is the downloaded text, its
		/// size is its character count, a url gives size 0 before download, and unloading has
		/// nothing to free.
		/// </summary>
		class TextResource : WWWLoaderManagerWithCache.ResourceInterface
		{
			public object GetResourceFromWWW(WWW www) { return www.text; }
			public int GetSizeFromUrl(string url) { return 0; }
			public int GetSize(object resource) { return ((string)resource).Length; }
			public void Unload(object resource) { }
		}

		[Fact]
		public void StringXmlAndTimeHelpersComputeWhatTheirCodeSays()
		{
			Host.Reset();
			Assert.Equal(new[] { "c.d.txt", "txt", "c.d", "a/b" }, new[] { HelpersString.GetFilename("a/b/c.d.txt"), HelpersString.GetFileExtension("a/b/c.d.txt"),
				HelpersString.GetFilenameWithoutExtension("a/b/c.d.txt"), HelpersString.GetPath("a/b/c.d.txt") });
			Assert.Equal("elanvitalplanete", HelpersString.GetStringWoSpecCharsAndDiacritics("Élan/Vital! Planète".RemoveCharacters(' ')));
			// Crop keeps the result at 8 characters: with 2 tail characters it is 3 head + "..." +
			// 2 tail, and with 0 it is 5 head + "...". RemoveTrailingLines drops both empty lines.
			Assert.Equal(new[] { "abc...ij", "abcde...", "line" }, new[] { "abcdefghij".Crop(8, 2), "abcdefghij".Crop(8, 0), "line\n\n".RemoveTrailingLines() });
			Assert.Equal("/tmp/a.xml", HelpersString.Url2Pathname(HelpersString.Pathname2Url("/tmp/a.xml")));
			Assert.Throws<Exception>(() => HelpersString.Url2Pathname("http://127.0.0.1/a.xml"));
			Config config = XmlStringSerializer.XmlDeserializeFromString<Config>(IOFile.ReadAllText("Assets/StreamingAssets/ConfigManagerSample.xml"));
			config.currentLanguage = Config.LocalizedString.Language.French;
			string xml = config.XmlSerializeToString();
			Assert.Contains("encoding=\"utf-16\"", xml);
			Config copy = XmlStringSerializer.XmlDeserializeFromString<Config>(xml);
			Assert.Equal("Planète", copy.localizedStringsByName["planet"].stringsByLanguage[copy.currentLanguage]);
			// 90061.5 seconds is 86400 (one day) + 3600 (one hour) + 60 (one minute) + 1 second +
			// 0.5 second, hence 1 day, 1 h, 1 min, 1 s and 500 ms.
			Assert.Equal(new TimeSpan(1, 1, 1, 1, 500), HelpersTime.HelpersTime.ConvertTimeToTimeSpan(90061.5f));
		}

		[Fact]
		public void TransformVisitorsAndComponentInParentsWalkTheTree()
		{
			Host.Reset();
			GameObject root = GameObject.CreatePrimitive(PrimitiveType.Cube), a = GameObject.CreatePrimitive(PrimitiveType.Cube), b = new GameObject("b"), c = new GameObject("c");
			a.transform.parent = root.transform;
			b.transform.parent = a.transform;
			c.transform.parent = root.transform;
			// The walk visits root and its descendants but skips the excluded c, so root, a and b
			// take layer 5 while c keeps layer 0.
			HelpersTransform.HelpersTransform.ParseTree(new HelpersTransform.HelpersTransform.GameObjectLayerSetter(5), root.transform, new[] { c.transform });
			Assert.Equal(new[] { 5, 5, 5, 0 }, new[] { root.layer, a.layer, b.layer, c.layer });
			HelpersTransform.HelpersTransform.ParseTree(new HelpersTransform.HelpersTransform.RendererVisibilitySetter(false), a.transform, null);
			Assert.True(root.renderer.enabled && !a.renderer.enabled);
			// The lookups start at the parent, not at the transform itself: from b the nearest
			// renderer is a's, from a it is root's although a has one, and root, having no parent,
			// yields null. The generic, Type and type-name overloads agree.
			Assert.Same(a.renderer, HelpersComponent.HelpersComponent.GetComponentInParents<Renderer>(b.transform));
			Assert.Same(root.renderer, HelpersComponent.HelpersComponent.GetComponentInParents(a.transform, typeof(Renderer)));
			Assert.Same(root.renderer, HelpersComponent.HelpersComponent.GetComponentInParents(a.transform, "Renderer"));
			Assert.Null(HelpersComponent.HelpersComponent.GetComponentInParents<Renderer>(root.transform));
		}

		[Fact]
		public void GenericConfigManagerReadsThroughWWWWithoutTheBOMAndReportsABrokenFile()
		{
			Host.Reset();
			Play.Fresh();
			GenericConfigManager<Config> manager = new GameObject("Config").AddComponent<GenericConfigManager<Config>>();
			manager.xmlFilename = "ConfigManagerSample.xml";
			manager.resourceLocation = Location.StreamingAssets;
			// Makes sure the sample file still begins with the first byte of a UTF-8 byte-order
			// mark, so a successful parse shows the mark was skipped.
			Assert.Equal(0xEF, IOFile.ReadAllBytes("Assets/StreamingAssets/ConfigManagerSample.xml")[0]);
			string error = "pending";
			manager.Read(e => error = e);
			Play.Until(() => error != "pending");
			Assert.Null(error);
			Assert.Equal(3, manager.datas.planets.Count);
			// A truncated file under the persistent data path, reached through the Persistent/
			// prefix with the out-of-package location, must fail; the message names the file url
			// and is also logged as an error.
			Directory.CreateDirectory(Application.persistentDataPath);
			IOFile.WriteAllText(Path.Combine(Application.persistentDataPath, "Broken.xml"), "<Config><planets>");
			manager.xmlFilename = "Persistent/Broken.xml";
			manager.resourceLocation = Location.OutOfUnityPackage;
			error = "pending";
			manager.Read(e => error = e);
			Play.Until(() => error != "pending");
			Assert.StartsWith("Exception caught while reading config file file://", error);
			Assert.Contains("[Error] " + error, Host.log);
		}

		[Fact]
		public void OldWWWCacheLoadsReferencedResourcesAndEvictsReleasedOnes()
		{
			Host.Reset();
			Play.Fresh();
			WWWLoaderManagerWithCache cache = new GameObject("Cache").AddComponent<WWWLoaderManagerWithCache>();
			string a = "file://" + Path.GetFullPath("Assets/StreamingAssets/InputsManagerSample.xml"), b = "file://" + Path.GetFullPath("Assets/StreamingAssets/ConfigManagerSample.xml");
			// The quota is one byte more than the larger file, so either file fits alone; the test
			// expects a to be evicted once it is released and b is loaded.
			cache.quota = (int)Math.Max(new FileInfo(a.Substring(7)).Length, new FileInfo(b.Substring(7)).Length) + 1;
			string states = "";
			WWWLoaderManagerWithCache.OnResourceStateChanged changed = (url, resource, loaded) => states += (url == a ? "a" : "b") + (loaded ? "+" : "-");
			cache.AddRef(a, this, changed, new TextResource());
			cache.Load(a, changed);
			Play.Until(() => states == "a+");
			Assert.True(cache.IsReferenced(a, this));
			// After the release a is no longer referenced, and the expected history shows it
			// unloaded before b reports loaded.
			cache.Release(a, this);
			cache.AddRef(b, this, changed, new TextResource());
			cache.Load(b, changed);
			Play.Until(() => states == "a+a-b+");
			Assert.False(cache.IsReferenced(a, this));
			Assert.True(cache.cacheSize > 0 && cache.cacheSize <= cache.quota);
		}

		[Fact]
		public void OldWWWCacheGivesAFinishedResourceAgainAfterItsLoadIsCancelled()
		{
			Host.Reset();
			Play.Fresh();
			WWWLoaderManagerWithCache cache = new GameObject("Cache").AddComponent<WWWLoaderManagerWithCache>();
			string a = "file://" + Path.GetFullPath("Assets/StreamingAssets/InputsManagerSample.xml");
			cache.quota = 1 << 20;
			string states = "";
			WWWLoaderManagerWithCache.OnResourceStateChanged changed = (url, resource, loaded) => states += loaded ? "+" : "-";
			cache.AddRef(a, this, changed, new TextResource());
			cache.Load(a, changed);
			Play.Until(() => states == "+");
			int size = cache.cacheSize;
			// Cancelling a load that already finished and loading again must report the resource
			// loaded a second time within 20 frames, without counting its size twice.
			cache.Cancel(a);
			cache.Load(a, changed);
			Host.Frames(20);
			Assert.Equal("++", states);
			Assert.Equal(size, cache.cacheSize);
		}

		[Fact]
		public void OldSingletonsFindCreateOrAssignTheirInstance()
		{
			Host.Reset();
			OldSingletonA inScene = new GameObject("A").AddComponent<OldSingletonA>();
			Assert.Same(inScene, HelpersUnityDesignPatterns.SingletonSceneGameObjectWithComponent<OldSingletonA>.Instance);
			OldSingletonB created = HelpersUnityDesignPatterns.SingletonGameObjectWithComponent<OldSingletonB>.Instance;
			Assert.Equal("OldSingletonB", created.name);
			Assert.Same(created, HelpersUnityDesignPatterns.SingletonGameObjectWithComponent<OldSingletonB>.Instance);
			// The assign singleton keeps the first instance given to it; the second assignment is
			// ignored.
			HelpersUnityDesignPatterns.SingletonAssignGameObjectWithComponent<OldSingletonA>.Instance = inScene;
			HelpersUnityDesignPatterns.SingletonAssignGameObjectWithComponent<OldSingletonA>.Instance = new GameObject("A2").AddComponent<OldSingletonA>();
			Assert.Same(inScene, HelpersUnityDesignPatterns.SingletonAssignGameObjectWithComponent<OldSingletonA>.Instance);
		}

		[Fact]
		public void OldSceneSingletonFindsTheNextSceneInstanceOnceItsSceneIsUnloaded()
		{
			Host.Reset();
			OldSingletonC first = new GameObject("C").AddComponent<OldSingletonC>();
			Assert.Same(first, HelpersUnityDesignPatterns.SingletonSceneGameObjectWithComponent<OldSingletonC>.Instance);
			// The destroy takes effect at the frame; after it the scene singleton searches again
			// and finds the newly added component.
			UnityEngine.Object.Destroy(first.gameObject);
			Host.Frame();
			OldSingletonC next = new GameObject("C").AddComponent<OldSingletonC>();
			Assert.Same(next, HelpersUnityDesignPatterns.SingletonSceneGameObjectWithComponent<OldSingletonC>.Instance);
		}
	}
}
