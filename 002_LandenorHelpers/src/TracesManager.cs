namespace Landenor.Helpers
{
	using UnityEngine;
	using System.Collections.Generic;
	using System.Linq;
	using System;
	using System.Text.RegularExpressions;
	using DesignPatterns;

	/// <summary>
	/// Controls and displays the console windows and toggles.
	/// </summary>
	public class TracesManager : MonoBehaviour
	{
		/// <summary>
		/// Delegate used to add an <see cref="TracesManager"/> category.
		/// </summary>
		public delegate void OnTracesGUI( Rect rect );
		/// <summary>
		/// Delegate used to add custom pass through behavior for an <see cref="TracesManager"/> category.
		/// </summary>
		public delegate void OnPassThroughGUI( bool passThrough );
		/// <summary>
		/// Delegate used to be notified when one or more <see cref="ConsoleWindow"/> are either :
		/// - made visible and therefore consuming inputs ;
		/// - made invisible and therefore lettings inputs pass-through.
		/// </summary>
		public delegate void OnGUIVisible( bool visible );

		#region Singleton
		public static TracesManager Instance { get { return SingletonSceneGameObjectWithComponent<TracesManager>.Instance; } }
		public static void DestroyInstance() { SingletonSceneGameObjectWithComponent<TracesManager>.DestroyInstance(); }
		#endregion

		/// <summary>
		/// The maximum size of all the traces in characters.
		/// </summary>
		public int maxSize = 16384;
		/// <summary>
		/// An optional string to replace "\n".
		/// </summary>
		public string crlfReplacementString = "|";
		/// <summary>
		/// The title of the <see cref="ConsoleWindow"/>.
		/// </summary>
		public string windowTitle = "Traces";
		/// <summary>
		/// The maximum number of <see cref="ConsoleWindow"/> visible simultaneously.
		/// </summary>
		public int maxWindows = 3;
		/// <summary>
		/// The number of <see cref="ConsoleWindow"/> visible, cannot be greater than <see cref="maxWindows"/>.
		/// </summary>
		public int windowsVisibleCount;
		/// <summary>
		/// Callback invoked when the console windows become visible or invisible.
		/// </summary>
		public OnGUIVisible onGUIVisible;
		/// <summary>
		/// The relative rect of the <see cref="ConsoleWindow"/> inside the screen.
		/// </summary>
		public Rect windowRelativeRect = new Rect( 0.01f, 0.01f, 0.98f, 0.98f );
		/// <summary>
		/// The key used to increment <see cref="windowsVisibleCount"/>.
		/// </summary>
		public KeyCode windowAddKey = KeyCode.G;
		/// <summary>
		/// The key used to decrement <see cref="windowsVisibleCount"/>.
		/// </summary>
		public KeyCode windowRemoveKey = KeyCode.T;
		/// <summary>
		/// Flag to indicate if the Ctrl key modifier is required to change <see cref="windowsVisibleCount"/> when pressing <see cref="windowAddKey"/> or <see cref="windowRemoveKey"/>.
		/// </summary>
		public bool windowAddRemoveCtrl = true;
		/// <summary>
		/// Flag to indicate if the Alt key modifier is required to change <see cref="windowsVisibleCount"/> when pressing <see cref="windowAddKey"/> or <see cref="windowRemoveKey"/>.
		/// </summary>
		public bool windowAddRemoveAlt = true;
		/// <summary>
		/// The color of the <see cref="LogType.Log"/> traces in the console window.
		/// </summary>
		public Color colorLog = Color.white;
		/// <summary>
		/// The color of the <see cref="LogType.Warning"/> traces in the console window.
		/// </summary>
		public Color colorWarning = Color.yellow;
		/// <summary>
		/// The color of the <see cref="LogType.Error"/> traces in the console window.
		/// </summary>
		public Color colorError = Color.red;
		/// <summary>
		/// The color of the <see cref="LogType.Assert"/> traces in the console window.
		/// </summary>
		public Color colorAssert = Color.red;
		/// <summary>
		/// The color of the <see cref="LogType.Exception"/> traces in the console window.
		/// </summary>
		public Color colorException = Color.red;
		/// <summary>
		/// The color of the RegEx field when it contains a valid RegEx.
		/// </summary>
		public Color colorRegExValid = Color.white;
		/// <summary>
		/// The color of the RegEx field when it contains an invalid RegEx.
		/// </summary>
		public Color colorRegExInvalid = Color.red;

		/// <summary>
		/// The height of the tabs bar in pixels.
		/// </summary>
		private float tabsHeight = 24;
		/// <summary>
		/// The height of a trace line in pixels.
		/// </summary>
		private float lineHeight = 24;
		/// <summary>
		/// The height of the RegEx field bar in pixels.
		/// </summary>
		private float regExPatternHeight = 24;
		/// <summary>
		/// The <see cref="GUIStyle"/> indexed by <see cref="LogType"/> to display the Console content.
		/// </summary>
		protected GUIStyle[] guiStylesByLogType = new GUIStyle[5];
		/// <summary>
		/// The <see cref="GUIStyle"/> used to display the Console RegEx when valid.
		/// </summary>
		protected GUIStyle guiStyleRegExValid;
		/// <summary>
		/// The <see cref="GUIStyle"/> used to display the Console RegEx when not valid.
		/// </summary>
		protected GUIStyle guiStyleRegExInvalid;
		/// <summary>
		/// The linear list of all the traces.
		/// </summary>
		protected List<ConsoleTrace> traces = new List<ConsoleTrace>();
		/// <summary>
		/// The current size in characters of all the traces in <see cref="traces"/>.
		/// </summary>
		protected int size;
		/// <summary>
		/// The dictionary of categories of the traces.
		/// </summary>
		protected Dictionary<string, ConsoleCategory> consoleCategories = new Dictionary<string, ConsoleCategory>();
		/// <summary>
		/// The list of consoleWindows.
		/// </summary>
		protected List<ConsoleWindow> consoleWindows = new List<ConsoleWindow>();
		/// <summary>
		/// The list of consoleWindows to close.
		/// </summary>
		protected List<ConsoleWindow> consoleWindowsToClose = new List<ConsoleWindow>();

		/// <summary>
		/// Class representing a trace and which traces console window it appears in.
		/// </summary>
		protected class ConsoleTrace
		{
			/// <summary>
			/// The full trace.
			/// </summary>
			public string logString;
			/// <summary>
			/// The <see cref="LogType"/> of this trace.
			/// </summary>
			public LogType type = LogType.Log;
			/// <summary>
			/// The <see cref="GUIStyle"/> for the trace.
			/// </summary>
			public GUIStyle guiStyle;
			/// <summary>
			/// The time of the trace.
			/// </summary>
			public float timeStamp;
		}

		/// <summary>
		/// Class representing the base category and its parameters.
		/// </summary>
		protected class ConsoleCategory
		{
			/// <summary>
			/// The name of the category.
			/// </summary>
			public string name;
			/// <summary>
			/// In the console, in place of the traces, this callback is used to have the user place desired GUI elements.
			/// </summary>
			public OnTracesGUI onTracesGUI;
			/// <summary>
			/// Flag to indicate if we want to pass through or not.
			/// </summary>
			public bool passThroughGUI;
			/// <summary>
			/// Callback to respond to pass through requests.
			/// </summary>
			public OnPassThroughGUI onPassThroughGUI;
		}

		/// <summary>
		/// Class representing a ConsoleWindow and all its graphical elements.
		/// </summary>
		protected class ConsoleWindow
		{
			/// <summary>
			/// Class representing a copy of a <see cref="TracesManager.ConsoleCategory"/>, its UI settings and the traces it has to display.
			/// </summary>
			public class ConsoleCategory
			{
				/// <summary>
				/// Shared by every window showing this category, so passThroughGUI and the
				/// callbacks are common to all windows, while the RegEx, toggles and scroll below
				/// are per window.
				/// </summary>
				public TracesManager.ConsoleCategory consoleCategory;
				/// <summary>
				/// The currently editing RegEx string.
				/// </summary>
				public string currentRegExPattern;
				/// <summary>
				/// The currently used RegEx.
				/// </summary>
				public Regex currentRegEx;
				/// <summary>
				/// Stores valid or invalid RegEx.
				/// </summary>
				public bool currentRegExValid;
				/// <summary>
				/// The current toggles state for each <see cref="LogType"/>.
				/// </summary>
				public bool[] togglesByLogType = new bool[] { true, true, true, true, true };
				/// <summary>
				/// The current scroll position inside the console.
				/// </summary>
				public Vector2 scrollPosition = Vector2.zero;
				/// <summary>
				/// Flag to indicate if the scroll position is at the end.
				/// </summary>
				public bool isScrollAtBottom = true;
			}

			/// <summary>
			/// The name of the window.
			/// </summary>
			public string windowName;
			/// <summary>
			/// The <see cref="Rect"/> of the <see cref="ConsoleWindow"/>.
			/// </summary>
			public Rect windowRect;
			/// <summary>
			/// The max width of a currently visible trace in this <see cref="ConsoleWindow"/>, used to draw the Console horizontal scroll bar.
			/// </summary>
			public float visibleTracesMaxWidth;
			/// <summary>
			/// The current <see cref="TracesManager.ConsoleCategory"/> this <see cref="ConsoleWindow"/> displays.
			/// </summary>
			protected ConsoleCategory _currentConsoleCategory;
			public ConsoleCategory currentConsoleCategory
			{
				get { return _currentConsoleCategory; }
				// Value must not be null. Setting it rebuilds the filtered list and replays the
				// category's pass-through flag to its callback.
				set
				{
					_currentConsoleCategory = value;
					BuildDisplayedTraces();

					// Refresh pass through GUI flag.
					if( _currentConsoleCategory.consoleCategory.onPassThroughGUI != null )
					{
						_currentConsoleCategory.consoleCategory.onPassThroughGUI( _currentConsoleCategory.consoleCategory.passThroughGUI );
					}
				}
			}
			public string currentConsoleCategoryName
			{
				// Throws if the name is not among this window's copies.
				set { currentConsoleCategory = consoleCategories[ value ]; }
				get { return ( currentConsoleCategory == null ? null : currentConsoleCategory.consoleCategory.name ); }
			}
			/// <summary>
			/// The dictionary of copies of <see cref="TracesManager.ConsoleCategory"/> to display per <see cref="ConsoleWindow"/>.
			/// </summary>
			public Dictionary<string, ConsoleCategory> consoleCategories = new Dictionary<string, ConsoleCategory>();
			/// <summary>
			/// The current displayed traces.
			/// </summary>
			public List<ConsoleTrace> displayedTraces = new List<ConsoleTrace>();

			public ConsoleWindow()
			{
				UpdateConsoleCategories();
			}

			public void BuildDisplayedTraces()
			{
				displayedTraces.Clear();

				foreach( ConsoleTrace consoleTrace in Instance.traces )
				{
					AddDisplayedTrace( consoleTrace );
				}
			}

			public void AddDisplayedTrace( ConsoleTrace consoleTrace )
			{
				// A trace is shown only if its LogType toggle is on and the RegEx is valid and
				// matches; an invalid RegEx (null) hides everything.
				if( !currentConsoleCategory.togglesByLogType[ (int)consoleTrace.type ] ||
					currentConsoleCategory.currentRegEx == null ||
					!currentConsoleCategory.currentRegEx.IsMatch( consoleTrace.logString ) )
				{
					return;
				}
				displayedTraces.Add( consoleTrace );
			}

			public void UpdateConsoleCategories()
			{
				foreach( KeyValuePair<string, Regex> kvp in Trace.regExByCategory )
				{
					if( !consoleCategories.ContainsKey( kvp.Key ) )
					{
						// This is a new category, we create a new COpy of the console style,
						// add the default toggle state for it, add the default RegEx for it.
						consoleCategories[ kvp.Key ] = new ConsoleCategory
						{
							consoleCategory = Instance.consoleCategories[ kvp.Key ],
							currentRegEx = kvp.Value,
							currentRegExPattern = kvp.Value.ToString(),
							currentRegExValid = true,
							isScrollAtBottom = true,
							scrollPosition = Vector2.zero
						};
					}
				}

				// Clean up current style categories if it is not in Trace.regExByCategory anymore.
				List<string> categoryNamesToRemove = consoleCategories.Keys.Where( n => !Trace.regExByCategory.ContainsKey( n ) ).ToList();
				// Switches away before removing the copy, so the window never points at a deleted
				// category; "Default" is assumed to remain.
				if( currentConsoleCategory != null && categoryNamesToRemove.Contains( currentConsoleCategory.consoleCategory.name ) )
				{
					currentConsoleCategoryName = "Default";
				}
				foreach( string categoryNameToRemove in categoryNamesToRemove )
				{
					consoleCategories.Remove( categoryNameToRemove );
				}
			}

			public void WindowFunc()
			{
				TracesManager self = Instance;

				float hMargin = 2;
				float closeBarHeight = 15;

				float scrollBarHeight = GUI.skin.horizontalScrollbar.fixedHeight;
				float scrollBarWidth = GUI.skin.verticalScrollbar.fixedWidth;

				// Drowp through button.
				if( GUI.Button( new Rect( windowRect.width - 48 - hMargin, hMargin, 24, closeBarHeight ), currentConsoleCategory.consoleCategory.passThroughGUI ? "-" : "|" ) )
				{
					// The flag lives on the shared category, so toggling it here affects every
					// window on this category.
					currentConsoleCategory.consoleCategory.passThroughGUI = !currentConsoleCategory.consoleCategory.passThroughGUI;

					// Callback to indicate that the pass through behaviour of UI must be updated.
					if( currentConsoleCategory.consoleCategory.onPassThroughGUI != null )
					{
						currentConsoleCategory.consoleCategory.onPassThroughGUI( currentConsoleCategory.consoleCategory.passThroughGUI );
					}
				}

				// Close button.
				if( GUI.Button( new Rect( windowRect.width - 24 - hMargin, hMargin, 24, closeBarHeight ), "X" ) )
				{
					// Instance cannot destroy us right away without corrupting GUI elements (which may not be recreated early enough).
					Instance.consoleWindowsToClose.Add( this );
					// Nothing else is drawn for this window in this pass.
					return;
				}

				// Tabs to switch Console Style for another one.
				float tabWidth = ( windowRect.width - ( 2 * hMargin ) ) / Trace.regExByCategory.Keys.Count;
				float tabXOffset = 0;
				foreach( KeyValuePair<string, Regex> kvp in Trace.regExByCategory )
				{
					if( GUI.Button( new Rect( hMargin + tabXOffset, hMargin + closeBarHeight, tabWidth, self.tabsHeight ), kvp.Key ) )
					{
						currentConsoleCategoryName = kvp.Key;
					}
					tabXOffset += tabWidth;
				}

				// View height is what remains after margins, close bar, tabs and RegEx bar, e.g.
				// 352 - 4 - 15 - 24 - 24 = 285 pixels, about 11 lines of 24.
				Rect consoleRect = new Rect( 0, 0, windowRect.width - ( 2 * hMargin ), windowRect.height - ( 2 * hMargin ) - closeBarHeight - self.tabsHeight - self.regExPatternHeight );

				GUI.BeginGroup( new Rect( hMargin, hMargin + closeBarHeight + self.tabsHeight, consoleRect.width, consoleRect.height ) );

				GUI.Box( consoleRect, "" );

				// It must be cached here since the user is maybe moving the scroll bar.
				bool isScrollAtBottom = currentConsoleCategory.isScrollAtBottom;

				// For a start, determine the first visible line index.
				int lineIndexMin = (int)Mathf.Floor( currentConsoleCategory.scrollPosition.y / self.lineHeight );
				lineIndexMin = lineIndexMin <= displayedTraces.Count - 1 ? lineIndexMin : 0;

				// Now determine the last displayed trace.
				int lineIndexMax = lineIndexMin + (int)Mathf.Floor( consoleRect.height / self.lineHeight );
				lineIndexMax = lineIndexMax <= displayedTraces.Count - 1 ? lineIndexMax : displayedTraces.Count - 1;

				// While following the bottom, shifts scroll y by the content height minus the view
				// height so new traces come into view.
				if( isScrollAtBottom &&
					currentConsoleCategory.scrollPosition.y != displayedTraces.Count * self.lineHeight - consoleRect.height )
				{
					currentConsoleCategory.scrollPosition.y += displayedTraces.Count * self.lineHeight - consoleRect.height;
				}

				// Content width uses the widest line measured in the previous pass, never less
				// than the window's inner width.
				visibleTracesMaxWidth = Mathf.Max( visibleTracesMaxWidth, windowRect.width - ( 2 * hMargin ) );
				currentConsoleCategory.scrollPosition = GUI.BeginScrollView(
					new Rect( 0, 0, consoleRect.width, consoleRect.height ),
					currentConsoleCategory.scrollPosition,
					new Rect( 0, 0, visibleTracesMaxWidth, displayedTraces.Count * self.lineHeight )
					);

				// When the traces are shorter than the view, the offset computed above is
				// negative.
				currentConsoleCategory.scrollPosition.y = Mathf.Max( 0, currentConsoleCategory.scrollPosition.y );

				// Recompute due to scroll inside ScrollView.
				lineIndexMin = (int)Mathf.Floor( currentConsoleCategory.scrollPosition.y / self.lineHeight );
				// -1 marks an empty list so the drawing loop below does not run.
				lineIndexMin = lineIndexMin <= displayedTraces.Count - 1 ? lineIndexMin : ( displayedTraces.Count > 0 ? 0 : -1 );

				lineIndexMax = lineIndexMin + (int)Mathf.Floor( consoleRect.height / self.lineHeight );
				lineIndexMax = lineIndexMax <= displayedTraces.Count - 1 ? lineIndexMax : ( displayedTraces.Count > 0 ? displayedTraces.Count - 1 : -1 );

				// Also true for an empty list, where both sides are -1, so following resumes once
				// traces arrive.
				currentConsoleCategory.isScrollAtBottom = ( lineIndexMax == displayedTraces.Count - 1 );

				// Only visible lines are measured and drawn, so cost depends on the view height,
				// not on the number of traces.
				visibleTracesMaxWidth = 0;
				for( int lineIndex = lineIndexMin; lineIndex >= 0 && lineIndex <= lineIndexMax; lineIndex++ )
				{
					ConsoleTrace consoleTrace = displayedTraces[ lineIndex ];
					Vector2 lineSize = consoleTrace.guiStyle.CalcSize( new GUIContent( consoleTrace.logString ) );
					visibleTracesMaxWidth = Mathf.Max( visibleTracesMaxWidth, lineSize.x );
					GUI.Label(
						new Rect( 0, lineIndex * self.lineHeight, lineSize.x, self.lineHeight ),
						consoleTrace.logString,
						consoleTrace.guiStyle
					);
				}

				GUI.EndScrollView();

				// Let the end user draw stuff on the Console surface.
				if( currentConsoleCategory.consoleCategory.onTracesGUI != null )
				{
					// Drawn after the traces, inside the group, so consoleRect is in group-local
					// coordinates and user GUI sits on top of the traces.
					currentConsoleCategory.consoleCategory.onTracesGUI( consoleRect );
				}

				GUI.EndGroup();

				// Toggles and RegEx.
				float toggleWidth = 40;
				bool newToggleValue;
				newToggleValue = GUI.Toggle( new Rect( hMargin, windowRect.height - hMargin - self.regExPatternHeight, toggleWidth, self.regExPatternHeight ), currentConsoleCategory.togglesByLogType[ (int)LogType.Log ], "Log" );
				if( newToggleValue != currentConsoleCategory.togglesByLogType[ (int)LogType.Log ] )
				{
					currentConsoleCategory.togglesByLogType[ (int)LogType.Log ] = newToggleValue;
					// Filtering happens when traces are added, so any filter change must rebuild
					// the list.
					BuildDisplayedTraces();
				}

				newToggleValue = GUI.Toggle( new Rect( hMargin + toggleWidth, windowRect.height - hMargin - self.regExPatternHeight, toggleWidth, self.regExPatternHeight ), currentConsoleCategory.togglesByLogType[ (int)LogType.Warning ], "Wrn" );
				if( newToggleValue != currentConsoleCategory.togglesByLogType[ (int)LogType.Warning ] )
				{
					currentConsoleCategory.togglesByLogType[ (int)LogType.Warning ] = newToggleValue;
					BuildDisplayedTraces();
				}

				// Managing Assert and Exception like Errors simplify display.
				newToggleValue = GUI.Toggle( new Rect( hMargin + ( 2 * toggleWidth ), windowRect.height - hMargin - self.regExPatternHeight, toggleWidth, self.regExPatternHeight ), currentConsoleCategory.togglesByLogType[ (int)LogType.Error ], "Err" );
				if( newToggleValue != currentConsoleCategory.togglesByLogType[ (int)LogType.Error ] )
				{
					currentConsoleCategory.togglesByLogType[ (int)LogType.Error ] = newToggleValue;
					currentConsoleCategory.togglesByLogType[ (int)LogType.Assert ] = newToggleValue;
					currentConsoleCategory.togglesByLogType[ (int)LogType.Exception ] = newToggleValue;
					BuildDisplayedTraces();
				}

				float regExButtonWidth = 60;
				if( GUI.Button( new Rect( hMargin + ( 3 * toggleWidth ), windowRect.height - hMargin - self.regExPatternHeight, regExButtonWidth, self.regExPatternHeight ), "RegEx" ) )
				{
					// Restores the category's default RegEx from Trace.regExByCategory.
					currentConsoleCategory.currentRegEx = Trace.regExByCategory[ currentConsoleCategory.consoleCategory.name ];
					currentConsoleCategory.currentRegExPattern = currentConsoleCategory.currentRegEx.ToString();
					currentConsoleCategory.currentRegExValid = true;
					BuildDisplayedTraces();
				}

				float upDownButtonWidth = 48;
				float toTopButtonWidth = 48;
				GUIStyle regExStyle = ( currentConsoleCategory.currentRegExValid ? self.guiStyleRegExValid : self.guiStyleRegExInvalid );
				string newRegExPattern = GUI.TextArea(
					new Rect( hMargin + ( 3 * toggleWidth ) + regExButtonWidth, windowRect.height - hMargin - self.regExPatternHeight,
						windowRect.width - ( 2 * hMargin ) - ( 3 * toggleWidth ) - regExButtonWidth - upDownButtonWidth - toTopButtonWidth - upDownButtonWidth, self.regExPatternHeight ),
					currentConsoleCategory.currentRegExPattern,
					regExStyle
				);
				if( newRegExPattern != currentConsoleCategory.currentRegExPattern )
				{
					currentConsoleCategory.currentRegExPattern = newRegExPattern;
					try
					{
						// Rebuilt on every edit; a pattern that fails to parse sets currentRegEx
						// to null and the invalid style until it parses again.
						currentConsoleCategory.currentRegEx = new Regex( newRegExPattern, RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant );
						currentConsoleCategory.currentRegExValid = true;
					}
					catch
					{
						currentConsoleCategory.currentRegEx = null;
						currentConsoleCategory.currentRegExValid = false;
					}
					BuildDisplayedTraces();
				}

				if( GUI.Button( new Rect( windowRect.width - hMargin - upDownButtonWidth - toTopButtonWidth - upDownButtonWidth, windowRect.height - hMargin - self.regExPatternHeight, upDownButtonWidth, self.regExPatternHeight ), "Up" ) )
				{
					currentConsoleCategory.scrollPosition.y = Mathf.Max( 0, currentConsoleCategory.scrollPosition.y - ( currentConsoleCategory.isScrollAtBottom ? 1.1f : 1 ) * self.lineHeight );
					// Clears following so the next pass does not scroll back to the bottom.
					currentConsoleCategory.isScrollAtBottom = false;
				}

				if( GUI.Button( new Rect( windowRect.width - hMargin - toTopButtonWidth - upDownButtonWidth, windowRect.height - hMargin - self.regExPatternHeight, toTopButtonWidth, self.regExPatternHeight ), "Dn" ) )
				{
					currentConsoleCategory.scrollPosition.y = Mathf.Max( 0, currentConsoleCategory.scrollPosition.y + self.lineHeight );
				}

				if( GUI.Button( new Rect( windowRect.width - hMargin - upDownButtonWidth, windowRect.height - hMargin - self.regExPatternHeight, upDownButtonWidth, self.regExPatternHeight ), "Tl" ) )
				{
					// Jumps to the end of the content, clamped at 0 when the content is shorter
					// than the view.
					currentConsoleCategory.scrollPosition.y = Mathf.Max( 0, displayedTraces.Count * self.lineHeight - consoleRect.height );
				}
			}
		}

		protected void WindowFunc( int windowID )
		{
			consoleWindows[ windowID ].WindowFunc();
		}

		/// <summary>
		/// Builds one style per LogType, indexed by the enum value, so traces can take their style
		/// by (int)type. Colors are read here only, so changing the color fields later leaves
		/// existing styles unchanged.
		/// </summary>
		public void Awake()
		{
			UpdateConsoleCategories();

			// The handler is subscribed before Trace.Initialize() runs.
			Trace.unityLogCallback += UnityLogCallback;

			guiStylesByLogType[ (int)LogType.Log ] = new GUIStyle();
			guiStylesByLogType[ (int)LogType.Log ].normal.textColor = colorLog;

			guiStylesByLogType[ (int)LogType.Warning ] = new GUIStyle();
			guiStylesByLogType[ (int)LogType.Warning ].normal.textColor = colorWarning;

			guiStylesByLogType[ (int)LogType.Error ] = new GUIStyle();
			guiStylesByLogType[ (int)LogType.Error ].normal.textColor = colorError;

			guiStylesByLogType[ (int)LogType.Assert ] = new GUIStyle();
			guiStylesByLogType[ (int)LogType.Assert ].normal.textColor = colorAssert;

			guiStylesByLogType[ (int)LogType.Exception ] = new GUIStyle();
			guiStylesByLogType[ (int)LogType.Exception ].normal.textColor = colorException;

			Trace.Initialize();

			Awakener.Instance.Awake( this );
		}

		public void OnDestroy()
		{
			// Without this the destroyed component would stay in Trace.unityLogCallback's
			// invocation list and keep receiving log callbacks.
			Trace.unityLogCallback -= UnityLogCallback;
		}

		public void OnGUI()
		{
			// OnGUI runs several times per frame, but GetKeyDown stays true for the whole frame;
			// handling keys only on Repaint counts each press once.
			if( Event.current.type == EventType.Repaint )
			{
				if( !windowAddRemoveCtrl ||
					( windowAddRemoveCtrl && ( Input.GetKey( KeyCode.LeftControl ) || Input.GetKey( KeyCode.RightControl ) ) ) )
				{
					if( !windowAddRemoveAlt ||
						( windowAddRemoveAlt && ( Input.GetKey( KeyCode.LeftAlt ) || Input.GetKey( KeyCode.RightAlt ) ) ) )
					{
						if( Input.GetKeyDown( windowAddKey ) || Input.GetKeyDown( windowRemoveKey ) )
						{
							windowsVisibleCount += Input.GetKeyDown( windowAddKey ) ? 1 : -1;
							// Clamps the count to the range 0..maxWindows, whatever the key
							// repeat.
							windowsVisibleCount = windowsVisibleCount < 0 ? 0 : windowsVisibleCount > maxWindows ? maxWindows : windowsVisibleCount;
						}
					}
				}
			}

			// GUI.skin can only be read inside OnGUI, so the RegEx styles are built lazily on the
			// first call rather than in Awake.
			if( guiStyleRegExValid == null )
			{
				guiStyleRegExValid = new GUIStyle( GUI.skin.GetStyle( "TextArea" ) );
				guiStyleRegExValid.normal.textColor = colorRegExValid;
				guiStyleRegExValid.hover.textColor = colorRegExValid;
				guiStyleRegExInvalid = new GUIStyle( GUI.skin.GetStyle( "TextArea" ) );
				guiStyleRegExInvalid.normal.textColor = colorRegExInvalid;
				guiStyleRegExInvalid.hover.textColor = colorRegExInvalid;
			}

			// Refreshed every pass, before windows are drawn, so categories added to or removed
			// from Trace.regExByCategory show up as tabs straight away.
			UpdateConsoleCategories();

			// Remove console windows.
			bool windowsChanged = false;
			// Closing is deferred to here from WindowFunc. Decrementing windowsVisibleCount keeps
			// it equal to the list size, so the loops below do not recreate the window.
			foreach( ConsoleWindow consoleWindow in consoleWindowsToClose )
			{
				consoleWindows.Remove( consoleWindow );
				windowsVisibleCount--;
				windowsChanged = true;
			}
			consoleWindowsToClose.Clear();

			// Adjust console windows number.
			if( windowsVisibleCount != consoleWindows.Count )
			{
				while( consoleWindows.Count > windowsVisibleCount )
				{
					consoleWindows.RemoveAt( consoleWindows.Count - 1 );
					windowsChanged = true;
				}
				while( consoleWindows.Count < windowsVisibleCount )
				{
					// The object initializer runs after the constructor has copied the categories,
					// so "Default" must be a key of Trace.regExByCategory or this throws.
					ConsoleWindow consoleWindow = new ConsoleWindow
					{
						currentConsoleCategoryName = "Default"
					};
					consoleWindows.Add( consoleWindow );
					windowsChanged = true;
				}
			}

			// Update the windows rects.
			if( windowsChanged )
			{
				// Callback to indicate receiving/loosing input.
				if( onGUIVisible != null )
				{
					// Fired only when the window set changed, with true while at least one window
					// is open.
					onGUIVisible( consoleWindows.Count > 0 );
				}

				if( consoleWindows.Count > 0 )
				{
					// Integer division splits the height evenly, e.g. 1080 * 0.98 = 1058 pixels
					// over 3 windows gives 352 each, stacked from the top.
					int windowHeight = (int)( Screen.height * windowRelativeRect.height ) / consoleWindows.Count;
					for( int windowIndex = 0; windowIndex < consoleWindows.Count; windowIndex++ )
					{
						consoleWindows[ windowIndex ].windowRect = new Rect( Screen.width * windowRelativeRect.x, Screen.height * windowRelativeRect.y + windowIndex * windowHeight, Screen.width * windowRelativeRect.width, windowHeight );
						// Refresh pass through GUI flag.
						if( consoleWindows[ windowIndex ].currentConsoleCategory.consoleCategory.onPassThroughGUI != null )
						{
							consoleWindows[ windowIndex ].currentConsoleCategory.consoleCategory.onPassThroughGUI( consoleWindows[ windowIndex ].currentConsoleCategory.consoleCategory.passThroughGUI );
						}
					}
				}
			}

			// Display console windows.
			for( int windowIndex = 0; windowIndex < consoleWindows.Count; windowIndex++ )
			{
				// The window id is the list index; WindowFunc(int) relies on this to map the id
				// back to its ConsoleWindow.
				consoleWindows[ windowIndex ].windowRect = GUI.Window( windowIndex, consoleWindows[ windowIndex ].windowRect, WindowFunc, windowTitle );
			}
		}

		public void AddTraceCategoryOnGUI( string category, OnTracesGUI onTracesGUI )
		{
			if( !consoleCategories.ContainsKey( category ) )
			{
				// Only refreshes from Trace.regExByCategory; a category missing there still makes
				// the indexer below throw.
				UpdateConsoleCategories();
			}
			consoleCategories[ category ].onTracesGUI += onTracesGUI;
		}

		public void RemoveTraceCategoryOnGUI( string category, OnTracesGUI onTracesGUI )
		{
			// Throws KeyNotFoundException if the category is unknown.
			consoleCategories[ category ].onTracesGUI -= onTracesGUI;
		}

		public void AddTraceCategoryOnPassThroughGUI( string category, OnPassThroughGUI onPassThroughGUI )
		{
			if( !consoleCategories.ContainsKey( category ) )
			{
				UpdateConsoleCategories();
			}
			consoleCategories[ category ].onPassThroughGUI += onPassThroughGUI;
		}

		public void RemoveTraceCategoryOnPassThroughGUI( string category, OnPassThroughGUI onPassThroughGUI )
		{
			consoleCategories[ category ].onPassThroughGUI -= onPassThroughGUI;
		}

		protected void UpdateConsoleCategories()
		{
			// Adding new Console Style.
			foreach( KeyValuePair<string, Regex> kvp in Trace.regExByCategory )
			{
				if( !consoleCategories.ContainsKey( kvp.Key ) )
				{
					// This is a new category, we create a new instance.
					consoleCategories[ kvp.Key ] = new ConsoleCategory
					{
						name = kvp.Key
					};
				}
			}

			// Clean up Console Style if it is not in Trace.regExByCategory anymore.
			List<string> categoryNamesToRemove = consoleCategories.Keys.Where( n => !Trace.regExByCategory.ContainsKey( n ) ).ToList();
			foreach( string categoryNameToRemove in categoryNamesToRemove )
			{
				consoleCategories.Remove( categoryNameToRemove );
			}

			// Clean up Console Windows that have either Console Styles that don't exist or add Console Styles if not there.
			foreach( ConsoleWindow consoleWindow in consoleWindows )
			{
				consoleWindow.UpdateConsoleCategories();
			}
		}

		protected void UnityLogCallback( string logString, string stackTrace, LogType type )
		{
			ConsoleTrace consoleTrace = new ConsoleTrace
			{
				logString = logString.Replace( "\n", crlfReplacementString ),
				type = type,
				guiStyle = guiStylesByLogType[ (int)type ],
				timeStamp = Time.realtimeSinceStartup
			};

			traces.Add( consoleTrace );

			foreach( ConsoleWindow consoleWindow in consoleWindows )
			{
				// Windows filter on arrival, so displayedTraces stays an ordered subset of traces.
				consoleWindow.AddDisplayedTrace( consoleTrace );
			}

			size += consoleTrace.logString.Length;
			// Drops oldest traces until the total fits. A single trace longer than maxSize is
			// dropped too, leaving the list empty.
			while( size > maxSize )
			{
				size -= traces[ 0 ].logString.Length;

				foreach( ConsoleWindow consoleWindow in consoleWindows )
				{
					// Because each displayedTraces keeps the order of traces, the oldest trace can
					// only sit at index 0 of a window's list.
					if( consoleWindow.displayedTraces.Count > 0 && consoleWindow.displayedTraces[ 0 ] == traces[ 0 ] )
					{
						consoleWindow.displayedTraces.RemoveAt( 0 );
					}
				}
				traces.RemoveAt( 0 );
			}
		}
	}
}
