/*
 * Builds the museum guide's whole scene in code. Each object is a GameObject made by Node and its
 * helpers, given components whose public fields Build fills by hand, plus a few private fields it
 * sets through reflection. Build first creates the two shared animation clips and the no-image
 * texture, because Animated, Button and SlideShow read those static fields. Most roots are created
 * inactive and switched on only after their wiring, so the Awake and OnEnable that Unity runs on
 * activation find their references set. The navigation rig and the island camera are activated
 * mid-way; the back stack, the UI root and the island viewer come last.
 */
using System.Collections.Generic;
using System.Reflection;
using Landenor.Navigation;
using NGUI;
using UnityEngine;

namespace Player.Scenes
{
	/// <summary>
	/// The museum guide: Main with its inspector references, the config, database and back-stack managers, the NGUI root
	/// (shared widgets, back button, switcher with its fader, home screen, panels, header), the 3D map camera and the island viewer.
	/// </summary>
	public static class MuseumScene
	{
		/// <summary>
		/// Shared by every animated widget: Animated adds both clips to each widget's Animation, so
		/// Build must assign them before the first call to Animated or Button.
		/// </summary>
		static AnimationClip showHide, showTip;
		/// <summary>
		/// Given as noImageTexture to each slideshow panel made by SlideShow.
		/// </summary>
		static Texture2D noImage;

		public static void Build()
		{
			// Event arguments go in name, time pairs: ShowHide lasts 0.25 s with OnShowHideBegin
			// at its start and OnShowHideEnd at its end, and ShowTip lasts 2 s with a single event
			// at its end.
			showHide = Clip( "ShowHide", 0.25f, "OnShowHideBegin", 0f, "OnShowHideEnd", 0.25f );
			showTip = Clip( "ShowTip", 2f, "OnShowTipEnd", 2f );
			noImage = new Texture2D( 2, 2 );
			noImage.name = "NoImage";

			var main = new GameObject( "Main" ).AddComponent<Main>();
			new GameObject( "ConfigManager" ).AddComponent<ConfigManager>();
			var database = new GameObject( "Database" ).AddComponent<RALVETO_SerializedDBManager>();
			database.xmlFileName = "Database/database.xml";
			database.location = Landenor.Helpers.Resources.Location.StreamingAssets;

			// Tagged MainCamera, so Unity's Camera.main returns this camera; it sits 20 units up
			// and 30 back, pitched 30 degrees down.
			var camera3DMap = Node( "Camera3DMap", null ).AddComponent<Camera>();
			camera3DMap.gameObject.tag = "MainCamera";
			camera3DMap.transform.position = new Vector3( 0, 20, -30 );
			camera3DMap.transform.rotation = Quaternion.Euler( 30, 0, 0 );
			// Culls only layer 9 (mask 1 << 9 = 512) and stays inactive until it is parented under
			// the island viewer's orbit handle further down.
			var cameraIsland = Node( "CameraIsland", null, false ).AddComponent<Camera>();
			cameraIsland.cullingMask = 1 << 9;

			// UI Root stays inactive until the last lines, so none of the NGUI components below
			// awakes before all its references are wired.
			var root = Node( "UI Root", null, false ).transform;
			var uiCamera = Node( "Camera", root ).AddComponent<Camera>();
			uiCamera.orthographic = true;
			// Depth 1 draws it after cameras of lower depth, and clearing only depth keeps their
			// image under the UI.
			uiCamera.depth = 1;
			uiCamera.clearFlags = CameraClearFlags.Depth;

			// Shared widgets: the left/right arrows (bound by the panels) and the tips
			var commonWidgets = Node( "CommonWidgets", root ).AddComponent<UIPanelCommonWidgets>();
			// The arrows get no message target or function here; Button still gives each a 64-unit
			// sprite and the show/hide clip, and they sit 460 units either side of the centre.
			commonWidgets.buttonLeft = Button( "ButtonLeft", commonWidgets.transform, null, null );
			commonWidgets.buttonLeft.transform.localPosition = new Vector3( -460, 0, 0 );
			commonWidgets.buttonRight = Button( "ButtonRight", commonWidgets.transform, null, null );
			commonWidgets.buttonRight.transform.localPosition = new Vector3( 460, 0, 0 );
			// Created inactive, like every widget from Animated, with ShowTip as its default clip;
			// the same widget becomes the home screen's tip below.
			var tipSwipe = Animated( "TipSwipe", commonWidgets.transform, showTip );
			tipSwipe.gameObject.AddComponent<UILabel>().text = "<< >>";
			commonWidgets.tips = new[] { tipSwipe };

			// Back button: the largest of its sprites fitting the screen (Main), going back in the panels stack
			var backButton = Node( "BackButton", root, false );
			// Sits top-left at (-460, 330) and stays inactive after Build; the header, the back
			// stack and Main all receive it below.
			backButton.transform.localPosition = new Vector3( -460, 330, 0 );
			backButton.AddComponent<UIImageButtonExtended>();
			var adaptive = backButton.AddComponent<ApplyAdaptiveUIWidgets>();
			// Sprite names each sprite after its object, so these two are Back64 and Back96,
			// scaled to 64 and 96 units.
			adaptive.adaptiveUIWidgets = new UIWidget[] { Sprite( "Back64", backButton.transform, 64 ), Sprite( "Back96", backButton.transform, 96 ) };

			// Switcher: fades to black, switches, fades back
			var switcher = Node( "Switcher", root, false ).AddComponent<UIPanelSwitcherFader>();
			var fader = Widget<UISprite>( "Fader", switcher.transform );
			fader.spriteName = "black";
			// Transparent black at first (alpha 0), scaled to 1024 by 768 so that, once faded in,
			// it covers the whole layout.
			fader.color = new Color( 0, 0, 0, 0 );
			fader.transform.localScale = new Vector3( 1024, 768, 1 );
			switcher.faderGameObject = fader.gameObject;

			var panels = Node( "Panels", root ).transform;
			// Home and Map3D are the panels under Panels created active; home's UIPanelMain is
			// added further down, once its children exist.
			var home = Panel( "Home", panels, true );
			// Each slideshow panel gets a clipped view, a grid of four items and the image urls
			// written into its private fields; see SlideShow.
			var routes = SlideShow<UIPanelRoutes>( "Routes", panels );
			var artworksRoutes = SlideShow<UIPanelArtworksRoutes>( "ArtworksRoutes", panels );
			var favorites = SlideShow<UIPanelFavorites>( "Favorites", panels );

			var keypad = Panel( "Keypad", panels, false ).AddComponent<UIPanelKeypad>();
			keypad.flushOnEnable = true;
			keypad.uiLabelValue = Widget<UILabel>( "Value", keypad.transform );
			// Each key sends OnKey plus its label to the keypad, for example OnKey7, OnKeyC or
			// OnKeyValidate; these 12 UIButtonMessage children are later the ones given the beep
			// sound.
			foreach( var key in new[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "C", "Validate" } )
			{
				var message = Widget<UIButtonMessage>( "Key" + key, keypad.transform );
				message.gameObject.AddComponent<UIImageButton>();
				message.target = keypad.gameObject;
				message.functionName = "OnKey" + key;
			}

			var credits = Panel( "Credits", panels, false ).AddComponent<UIPanelCredits>();
			credits.panelHeaderAtlasSpriteName = "header_credits";
			var creditsView = Panel( "CreditsView", credits.transform, true );
			// An NGUI clip range is centre x, centre y, width, height, so the credits scroll
			// inside an 800 by 500 window centred on the panel.
			creditsView.GetComponent<UIPanel>().clipRange = new Vector4( 0, 0, 800, 500 );
			creditsView.AddComponent<UIDraggablePanel>();
			credits.uiLabelCredits = Widget<UILabel>( "Text", creditsView.transform );

			var oeuvre = Panel( "Oeuvre", panels, false ).AddComponent<UIPanelOeuvre>();
			oeuvre.uiLabelTitle = Widget<UILabel>( "Title", oeuvre.transform );
			oeuvre.uiLabelInfos = Widget<UILabel>( "Infos", oeuvre.transform );
			var moreInfos = Panel( "MoreInfos", panels, false ).AddComponent<UIPanelMoreInfos>();
			var map3D = Panel( "Map3D", panels, true ).AddComponent<UIPanel3DMap>();
			map3D.mainCamera3DMap = camera3DMap;

			// Has no parent and is activated last, after its orbit handle holds the island camera.
			var islandViewer = Node( "IslandViewer", null, false ).AddComponent<IslandViewer>();
			islandViewer.cameraIsland = cameraIsland;
			islandViewer.cameraOrbitHandle = Node( "OrbitHandle", islandViewer.transform ).transform;
			var island = Panel( "Island", panels, false ).AddComponent<UIPanelIsland>();
			// The previous and next buttons send ReachPreviousNearestArtwork and
			// ReachNextNearestArtwork to the island viewer; GetComponent finds the
			// UIImageButtonExtended that Button added.
			island.uiButtonLeft = Button( "ButtonPrevious", island.transform, islandViewer.gameObject, "ReachPreviousNearestArtwork" ).GetComponent<UIImageButtonExtended>();
			island.uiButtonRight = Button( "ButtonNext", island.transform, islandViewer.gameObject, "ReachNextNearestArtwork" ).GetComponent<UIImageButtonExtended>();
			// Parented to the UI root, not to Panels, like the header and the legend.
			var outliner = Panel( "OutlinerQuad", root, false ).AddComponent<UIPanelOutlinerQuad>();
			outliner.quad = Widget<UISprite>( "Quad", outliner.transform ).transform;

			var header = Panel( "Header", root, false ).AddComponent<UIPanelHeader>();
			// Sits at y 340 with a 1024 by 80 background, and originalHeight repeats that 80.
			header.transform.localPosition = new Vector3( 0, 340, 0 );
			header.uiSprite = Widget<UISprite>( "Background", header.transform );
			header.uiSprite.transform.localScale = new Vector3( 1024, 80, 1 );
			header.backgroundAtlasSpriteName = "header_background";
			var headerText = Panel( "TextPanel", header.transform, true );
			header.uiPanelLabelText = headerText.GetComponent<UIPanel>();
			header.uiLabelText = Widget<UILabel>( "Text", headerText.transform );
			// The header holds the same back button that Main and the back stack receive.
			header.backButton = backButton;
			header.originalHeight = 80;

			// Home screen: background, pages grid snapped by drag or by the arrows, pager scrollbar scrubbing the
			// spaces animation (its events set the space name), route buttons, space teaser, tips
			var background = Widget<UITexture>( "Background", home.transform );
			background.material = new Material( Shader.Find( "Unlit/Transparent Colored" ) );
			// Starts fully transparent and disabled, so nothing is drawn until it is given a
			// colour and enabled.
			background.color = new Color( 1, 1, 1, 0 );
			background.enabled = false;
			var scrollBar = Widget<UIScrollBar>( "ScrollBar", home.transform );
			scrollBar.transform.localPosition = new Vector3( 0, -360, 0 );
			var pagesView = Panel( "PagesView", home.transform, true );
			// The view and the grid cells share the 1024 by 600 size, so exactly one page fills
			// the clipped view.
			pagesView.GetComponent<UIPanel>().clipRange = new Vector4( 0, 0, 1024, 600 );
			var pages = Node( "Grid", pagesView.transform ).AddComponent<UIGridExt>();
			pages.cellWidth = 1024;
			pages.cellHeight = 600;
			// The three pages, in grid order, open Routes, ArtworksRoutes and Favorites from home
			// through the fading switcher.
			ShowPanelButton( "PageRoutes", pages.transform, home, routes.gameObject, switcher );
			ShowPanelButton( "PageArtworksRoutes", pages.transform, home, artworksRoutes.gameObject, switcher );
			ShowPanelButton( "PageFavorites", pages.transform, home, favorites.gameObject, switcher );
			// Runs over the three page buttons only, since they are the grid's sole children at
			// this point; the keypad and credits buttons below sit on home itself and get no
			// background.
			foreach( Transform page in pages.transform )
				Widget<UISprite>( "Background", page ).transform.localScale = new Vector3( 1024, 600, 1 );
			ShowPanelButton( "ButtonKeypad", home.transform, home, keypad.gameObject, switcher );
			ShowPanelButton( "ButtonCredits", home.transform, home, credits.gameObject, switcher );
			var childrenRoute = Widget<UIImageButton>( "ButtonChildrenRoute", home.transform );
			Sprite( "Sprite", childrenRoute.transform, 96 );
			var fslRoute = Widget<UIImageButton>( "ButtonFSLRoute", home.transform );
			Sprite( "Sprite", fslRoute.transform, 96 );
			var teaser = Node( "SpaceTeaser", home.transform, false ).AddComponent<UIButtonSpaceTeaser>();
			teaser.uiLabelSpaceName = Widget<UILabel>( "Label", teaser.transform );
			var tipHandle = Node( "TipHandle", home.transform ).transform;
			// Places the swipe tip 250 units below the centre, through the tip entry at the end of
			// this block.
			tipHandle.localPosition = new Vector3( 0, -250, 0 );

			// Added only now, after the grid, scrollbar, buttons and teaser exist.
			var homePanel = home.AddComponent<UIPanelMain>();
			homePanel.uiTextureBg = background;
			homePanel.uiImageButtonParcoursEnfants = childrenRoute;
			homePanel.uiImageButtonParcoursFSL = fslRoute;
			homePanel.uiButtonSpaceTeaser = teaser;
			homePanel.uiDraggablePanelPanels = pagesView.AddComponent<UIDraggablePanelExt>();
			// The same scrollbar is the draggable view's horizontal bar and the home panel's
			// pager.
			homePanel.uiDraggablePanelPanels.horizontalScrollBar = scrollBar;
			homePanel.uiGridPanels = pages;
			homePanel.uiScrollBar = scrollBar;
			// Build adds no SnapDraggablePanel, Animation or AnimationEvents to home by name.
			// GetComponent returns null when one is absent, so these lines rely on them coming
			// with home's components and must stay after AddComponent<UIPanelMain>.
			var snap = home.GetComponent<SnapDraggablePanel>();
			snap.uiDraggablePanel = pagesView.GetComponent<UIPanel>();
			snap.uiGrid = pages;
			home.GetComponent<Animation>().clip = Clip( "Spaces", 2f );
			var spaces = new List<AnimationEvents.AnimEvent>();
			// Event times take the list count before each Add, so in the 2 s Spaces clip
			// Antiquités fires at 0, Peintures at 1 and Sculptures at 2, each sending SetSpaceName
			// with its name to home.
			foreach( var space in new[] { "Antiquités", "Peintures", "Sculptures" } )
				spaces.Add( new AnimationEvents.AnimEvent
				{
					time = spaces.Count, fireType = AnimationEvents.AnimEvent.FireType.OnNearest,
					messages = new[] { new AnimationEvents.EventMessage { target = home, method = "SetSpaceName", type = AnimationEvents.EventMessage.EvtMsgType.String, paramString = space } },
				} );
			// The events list is a private field, so it is written by reflection: if the field is
			// renamed, GetField returns null and this line throws, and a field of another type
			// makes SetValue throw.
			typeof( AnimationEvents ).GetField( "events", BindingFlags.Instance | BindingFlags.NonPublic ).SetValue( home.GetComponent<AnimationEvents>(), spaces );
			// Home's one tip is the swipe widget, placed at tipHandle.
			home.AddComponent<UIWidgetAnimatedShowTips>().tips = new[] { new UIWidgetAnimatedShowTips.Tip { uiWidgetAnimated = tipSwipe, handle = tipHandle } };

			// Inactive until the end of Build; its BackUIPanels goes back through the same
			// switcher as the panel buttons.
			var backStack = Node( "BackUIPanels", null, false );
			backStack.AddComponent<BackUIPanels>().switcher = switcher;
			backStack.AddComponent<ButtonBackUIPanels>().button = backButton;
			// Clicking the back button sends Back to the back-stack object.
			var back = backButton.AddComponent<UIButtonMessage>();
			back.target = backStack;
			back.functionName = "Back";

			// Main receives the back button's ApplyAdaptiveUIWidgets component, not the button
			// object itself.
			main.buttonBack = adaptive;
			main.uiPanelOeuvre = oeuvre;
			main.uiPanelMoreInfos = moreInfos;
			main.uiPanelCommonWidgets = commonWidgets;
			main.uiPanel3DMap = map3D;
			main.islandViewer = islandViewer;
			main.uiPanelOutlinerQuad = outliner;
			main.switcher = switcher;

			// 3D map navigation: the helico/RTS camera drives the map camera; the orbit camera is the island viewer's, whose
			// camera follows the viewer. The island "Peintures": its mesh, its handle (collider, POIs) and its four artworks,
			// each with its high textures streamed; the lightmaps swapped for their high resolution files.
			var navigation = Node( "Navigation", null, false );
			// The navigation object was created inactive, so these components are configured
			// before any of them is enabled by the SetActive call below.
			navigation.AddComponent<CharacterController>();
			var navigationManager = navigation.AddComponent<NavigationManager>();
			navigationManager.CameraObject = camera3DMap.gameObject;
			navigationManager.CurrentControlMode = NavigationManager.ControlMode.NONE;
			navigationManager.CurrentCameraMode = NavigationManager.CameraMode.HELICO_RTS;
			navigationManager.ApplyGravity = false;
			navigation.AddComponent<NavigationCamera_RTS>().Parameters = new NavigationCamera_RTS.Params { StartZoom = 40, KeyboardMoveSpeed = 10 };
			var orbit = navigation.AddComponent<NavigationCamera_Orbit>();
			orbit.Parameters = new NavigationCamera_Orbit.Params { KeyboardRotationSpeed = 90 };
			// The orbit camera starts disabled, so after activation only the RTS camera drives the
			// map camera.
			orbit.enabled = false;
			navigation.SetActive( true );
			// The island camera is attached under the orbit handle and activated here, before the
			// viewer itself.
			cameraIsland.transform.parent = islandViewer.cameraOrbitHandle;
			cameraIsland.gameObject.SetActive( true );
			Node( "StreamingManager", null ).AddComponent<StreamingManager>();
			var islandMesh = GameObject.CreatePrimitive( PrimitiveType.Cube );
			islandMesh.name = "IslandPeinturesMesh";
			// A unit cube scaled 12 by 1 by 12 at y -0.5 has its top face at y 0, under the island
			// origin at (0, 0, 30).
			islandMesh.transform.position = new Vector3( 0, -0.5f, 30 );
			islandMesh.transform.localScale = new Vector3( 12, 1, 12 );
			var island3D = Node( "IslandPeintures", null ).AddComponent<Island>();
			island3D.transform.position = new Vector3( 0, 0, 30 );
			island3D.meshGameObject = islandMesh;
			island3D.handle = Node( "Handle", island3D.transform ).transform;
			island3D.handle.localPosition = Vector3.zero;
			var handleCollider = island3D.handle.gameObject.AddComponent<BoxCollider>();
			// The collider spans y 0 to 3 over the 12 by 12 island, and the cube below takes the
			// same centre and size, so the visible box matches it.
			handleCollider.center = new Vector3( 0, 1.5f, 0 );
			handleCollider.size = new Vector3( 12, 3, 12 );
			var handleMesh = GameObject.CreatePrimitive( PrimitiveType.Cube ).transform;
			handleMesh.parent = island3D.handle;
			handleMesh.localPosition = handleCollider.center;
			handleMesh.localScale = handleCollider.size;
			var ilot = island3D.handle.gameObject.AddComponent<Ilot>();
			var pois = new List<Ilot.POI>();
			foreach( var inventoryNr in new[] { "INV-0001", "INV-0002", "INV-0003", "INV-0004" } )
			{
				// pois.Count serves as the loop index because pois.Add is the last step:
				// Vector3.back turned by 0, 90, 180 and 270 degrees gives (0,0,-1), (-1,0,0),
				// (0,0,1) and (1,0,0).
				var direction = Quaternion.Euler( 0, 90 * pois.Count, 0 ) * Vector3.back;
				var artwork = Node( "Artwork_" + inventoryNr, island3D.transform ).AddComponent<Artwork>();
				artwork.inventoryNr = inventoryNr;
				// Each artwork stands 5 units out from the centre at height 1.5, for example (0,
				// 1.5, -5) for INV-0001, turned by LookRotation to face the centre; its POI lies 9
				// units out, for example (0, 1.5, -9).
				artwork.transform.localPosition = direction * 5 + new Vector3( 0, 1.5f, 0 );
				artwork.transform.rotation = Quaternion.LookRotation( -direction );
				artwork.meshGameObject = GameObject.CreatePrimitive( PrimitiveType.Quad );
				artwork.meshGameObject.name = "Mesh";
				artwork.meshGameObject.transform.parent = artwork.transform;
				artwork.meshGameObject.transform.localPosition = Vector3.zero;
				artwork.meshGameObject.transform.localRotation = Quaternion.identity;
				// One material per artwork, named after its inventory number.
				var material = new Material( Shader.Find( "Bumped Diffuse" ) );
				material.name = inventoryNr;
				var streamHighTexture = artwork.meshGameObject.AddComponent<StreamHighTexture>();
				// Only INV-0003 streams a normal map as well. The four StreamHighTexture lists
				// grow together, one entry per texture, so INV-0003 gets two entries and the
				// others one each.
				foreach( var texture in inventoryNr == "INV-0003" ? new[] { "_MainTex", "_BumpMap" } : new[] { "_MainTex" } )
				{
					// File names are the inventory number, plus _normal for the bump map: for
					// INV-0003 the material holds INV-0003_normal_low, and textureNames lists
					// INV-0003_normal_high.
					var fileName = inventoryNr + ( texture == "_MainTex" ? "" : "_normal" );
					var low = new Texture2D( 32, 32 );
					low.name = fileName + "_low";
					material.SetTexture( texture, low );
					streamHighTexture.fileNames.Add( fileName );
					streamHighTexture.textureNames.Add( fileName + "_high" );
					streamHighTexture.texturePropNames.Add( texture );
					streamHighTexture.textureMaterials.Add( material );
				}
				artwork.meshGameObject.renderer.sharedMaterial = material;
				pois.Add( new Ilot.POI { artwork = artwork, pos = direction * 9 + new Vector3( 0, 1.5f, 0 ) } );
			}
			ilot.pois = pois.ToArray();
			// Two lightmap slots, each a pair of 256 by 256 textures named after their far and
			// near files.
			LightmapSettings.lightmaps = new[] { Lightmap( "LightmapFar-0", "LightmapNear-0" ), Lightmap( "LightmapFar-1", "LightmapNear-1" ) };
			Node( "Lightmaps", null ).AddComponent<SwapLightmapsStreamingRALVETO>().extension = SwapLightmapsStreaming.textureExtension.PNG;

			// Scene components: the map camera's off-centre projection, listener and fade quad; the island camera's saved pose;
			// a showcase reflecting the map camera, a frame fitted to its picture, a space, the iOS bridge, the atlases,
			// the legend, the keypad sounds and the value erased by a double click
			camera3DMap.gameObject.AddComponent<AsymetricCamera>();
			camera3DMap.gameObject.AddComponent<AudioListener>();
			var fade = Node( "Fade", camera3DMap.transform ).AddComponent<MeshRenderer>();
			// Half a unit in front of the map camera, with a transparent black tint; _TintColor is
			// the colour property of the Particles/Alpha Blended shader.
			fade.transform.localPosition = new Vector3( 0, 0, 0.5f );
			fade.material = new Material( Shader.Find( "Particles/Alpha Blended" ) );
			var materialFader = fade.gameObject.AddComponent<MaterialFader>();
			materialFader.animatedMaterial = fade.material;
			materialFader.colorPropertyName = "_TintColor";
			materialFader.color = new Color( 0, 0, 0, 0 );
			cameraIsland.gameObject.AddComponent<CameraZBounding>().boundingGameObject = islandViewer.gameObject;
			var showcase = Node( "Showcase", null ).AddComponent<MeshRenderer>();
			showcase.material = new Material( Shader.Find( "Reflective/Diffuse" ) );
			var worldRefl = showcase.gameObject.AddComponent<SetWorldRefl>();
			worldRefl.worldReflCamera = camera3DMap;
			worldRefl.material = showcase.material;
			var painting = Node( "Painting", null ).AddComponent<MeshRenderer>();
			painting.transform.localScale = new Vector3( 2, 2, 1 );
			painting.material = new Material( Shader.Find( "Diffuse" ) );
			painting.material.mainTexture = new Texture2D( 400, 300 );
			var fit = painting.gameObject.AddComponent<ScaleToFitTextureAspectRatio>();
			fit.material = painting.material;
			fit.noFit = false;
			var museumSpace = Node( "SpacePeintures", null ).AddComponent<MuseumSpace>();
			museumSpace.limitMin = Node( "LimitMin", museumSpace.transform ).transform;
			// The space's limits run from (-10, 0, -10) to (10, 5, 10), a 20 by 5 by 20 box; these
			// world positions equal local ones because the space sits at the origin.
			museumSpace.limitMin.position = new Vector3( -10, 0, -10 );
			museumSpace.limitMax = Node( "LimitMax", museumSpace.transform ).transform;
			museumSpace.limitMax.position = new Vector3( 10, 5, 10 );
			// Unlike on home, this Animation is added explicitly; FlyBy lasts 10 s and has no
			// events.
			museumSpace.animationFlyBy = museumSpace.gameObject.AddComponent<Animation>();
			museumSpace.animationFlyBy.clip = Clip( "FlyBy", 10f );
			Node( "iosWrapper", null ).AddComponent<iosWrapper>();
			foreach( var atlasName in new[] { "Atlas", "AtlasHD" } )
			{
				// Each atlas gets its own 1024 by 1024 mask texture, named AtlasMask or
				// AtlasHDMask.
				var mask = new Texture2D( 1024, 1024 );
				mask.name = atlasName + "Mask";
				Node( atlasName, null ).AddComponent<RALVETO_UIAtlas>().mask = mask;
			}
			var legend = Panel( "Legend", root, true );
			// Designed for 1280 by 800; the title and icon under it are created inactive.
			legend.AddComponent<AutoScale>().designScreenResolution = new Vector2( 1280, 800 );
			legend.AddComponent<ActiveOnlyChildren>();
			Widget<UILabel>( "Title", legend.transform, false ).gameObject.AddComponent<UIAnimWidget>();
			Widget<UISprite>( "Icon", legend.transform, false );
			var beep = new AudioClip();
			beep.name = "Beep";
			// Includes inactive children, so each of the 12 keys gets the Beep clip; it runs after
			// the keys exist and before the value label gets its double-click handler.
			foreach( var key in keypad.GetComponentsInChildren<UIButtonMessage>( true ) )
				key.gameObject.AddComponent<UIButtonSoundWithSafeListener>().audioClip = beep;
			// A double click on the value label calls OnKeyC on the keypad, the same method the C
			// key sends.
			var erase = keypad.uiLabelValue.gameObject.AddComponent<UIButtonCallMethod>();
			erase.Trigger = UIButtonCallMethod.SENDTYPE.ONDOUBLECLICK;
			erase.message = new Message { target = keypad.gameObject, method = "OnKeyC" };

			// Activated only now that every field they hold is set: the back stack first, then the
			// UI root with all its active children, then the island viewer.
			backStack.SetActive( true );
			root.gameObject.SetActive( true );
			islandViewer.gameObject.SetActive( true );
		}

		static GameObject Node( string name, Transform parent, bool active = true )
		{
			// Sets the active flag before parenting; a null parent leaves the object at the scene
			// root, and a child of an inactive parent stays inactive in the hierarchy whatever its
			// own flag.
			var go = new GameObject( name );
			go.SetActive( active );
			go.transform.parent = parent;
			return go;
		}

		static T Widget<T>( string name, Transform parent, bool active = true ) where T : Component
		{
			// A Node with one added component, active unless told otherwise.
			return Node( name, parent, active ).AddComponent<T>();
		}

		static UISprite Sprite( string name, Transform parent, float size )
		{
			var sprite = Widget<UISprite>( name, parent );
			// The sprite name is the object's name, for example Back96, or Sprite for the buttons'
			// child sprites; size becomes its x and y scale.
			sprite.spriteName = name;
			sprite.transform.localScale = new Vector3( size, size, 1 );
			return sprite;
		}

		static LightmapData Lightmap( string far, string near )
		{
			var data = new LightmapData { lightmapFar = new Texture2D( 256, 256 ), lightmapNear = new Texture2D( 256, 256 ) };
			data.lightmapFar.name = far;
			data.lightmapNear.name = near;
			return data;
		}

		static GameObject Panel( string name, Transform parent, bool active )
		{
			// A Node with a UIPanel; on an active object under an active parent, the UIPanel
			// awakes at once.
			var go = Node( name, parent, active );
			go.AddComponent<UIPanel>();
			return go;
		}

		// The clip as authored in the editor: its length and its events
		static AnimationClip Clip( string name, float length, params object[] events )
		{
			var clip = new AnimationClip();
			clip.name = name;
			Host.SetLength( clip, length );
			// events is a flat list of name, time pairs. An odd count throws
			// IndexOutOfRangeException at events[i + 1], and a time written as a double such as
			// 0.5 instead of 0.5f throws on the unboxing cast to float. With no events, the loop
			// does nothing.
			for( int i = 0; i < events.Length; i += 2 )
				clip.AddEvent( new AnimationEvent { functionName = (string)events[i], time = (float)events[i + 1] } );
			return clip;
		}

		static UIWidgetAnimated Animated( string name, Transform parent, AnimationClip clip )
		{
			// Reads the shared showHide and showTip, so Build must set them first. The widget is
			// inactive, and its Animation, which Build never adds, must come with
			// UIWidgetAnimated. Both clips are added under their names, and the one passed becomes
			// the default.
			var widget = Widget<UIWidgetAnimated>( name, parent, false );
			var animation = widget.GetComponent<Animation>();
			animation.AddClip( showHide, showHide.name );
			animation.AddClip( showTip, showTip.name );
			animation.clip = clip;
			widget.showHideAnimationClip = showHide;
			widget.showTipAnimationClip = showTip;
			return widget;
		}

		static UIWidgetAnimated Button( string name, Transform parent, GameObject target, string functionName )
		{
			// An inactive widget with the show/hide clip as its default, an image button, a
			// message to target and function (both null for the side arrows) and a 64-unit child
			// sprite named Sprite.
			var widget = Animated( name, parent, showHide );
			widget.gameObject.AddComponent<UIImageButtonExtended>();
			var message = widget.gameObject.AddComponent<UIButtonMessage>();
			message.target = target;
			message.functionName = functionName;
			Sprite( "Sprite", widget.transform, 64 );
			return widget;
		}

		static void ShowPanelButton( string name, Transform parent, GameObject panel, GameObject next, Switcher switcher )
		{
			// Both panel and next must already carry a UIPanel, else GetComponent leaves the field
			// null; every caller passes an object made by Panel or SlideShow.
			var button = Node( name, parent ).AddComponent<UIButtonShowPanel>();
			button.uiPanel = panel.GetComponent<UIPanel>();
			button.uiPanelNext = next.GetComponent<UIPanel>();
			button.switcher = switcher;
		}

		static T SlideShow<T>( string name, Transform parent ) where T : UIPanelSlideShow
		{
			// The panel is inactive; its View child is active itself but stays inactive in the
			// hierarchy until the panel is.
			var go = Panel( name, parent, false );
			var view = Panel( "View", go.transform, true );
			view.GetComponent<UIPanel>().clipRange = new Vector4( 0, 0, 1024, 600 );
			view.AddComponent<UIDraggablePanel>();
			var grid = Node( "Grid", view.transform ).AddComponent<UIGridExt>();
			// Cells are 400 wide in a 1024-wide view, so about two and a half items show at once.
			grid.cellWidth = 400;
			grid.cellHeight = 600;
			// The items' image urls, which the app's slideshow subclasses (not in the repository) were to fill
			var urls = new List<string>();
			var textures = new Dictionary<string, List<UITexture>>();
			// Items 1 to 4 point to Images/INV-0001.png through INV-0004.png in the streaming
			// assets. urls[i - 1] is the url just added, and each url maps to a list holding that
			// item's one texture.
			for( int i = 1; i <= 4; i++ )
			{
				var item = Node( "Item" + i, grid.transform ).AddComponent<ItemSlideShow>();
				item.focusGameObject = Widget<UISprite>( "Focus", item.transform, false ).gameObject;
				var image = Widget<UITexture>( "Image", item.transform );
				image.material = new Material( Shader.Find( "Unlit/Transparent Colored" ) );
				urls.Add( Landenor.Helpers.Resources.GetWWWFileResourceLocation( "Images/INV-000" + i + ".png", Landenor.Helpers.Resources.Location.StreamingAssets ) );
				textures[urls[i - 1]] = new List<UITexture> { image };
			}
			var snap = go.AddComponent<SnapDraggablePanelWithLRButtons>();
			snap.uiDraggablePanel = view.GetComponent<UIPanel>();
			snap.uiGrid = grid;
			// T is added after the snap component. Its private fields are then set by reflection
			// on the UIPanelSlideShow type, and a renamed field would make GetField return null
			// and the call throw.
			var panel = go.AddComponent<T>();
			panel.uiGrid = grid;
			panel.snapDraggablePanel = snap;
			panel.noImageTexture = noImage;
			typeof( UIPanelSlideShow ).GetField( "imagesUrlSortedByIndex", BindingFlags.Instance | BindingFlags.NonPublic ).SetValue( panel, urls );
			typeof( UIPanelSlideShow ).GetField( "uiTexturesByImagesUrl", BindingFlags.Instance | BindingFlags.NonPublic ).SetValue( panel, textures );
			return panel;
		}
	}
}
