/*
 * Sends each trace to every trace file under a lock, then to Unity's Debug log. The file list is
 * built on first use with the default file in Application.persistentDataPath, and every file is
 * emptied when opened. Categorized traces carry a "[category] " prefix that each added category's
 * regular expression matches at the start. Subscribers to unityLogCallback get Unity log messages
 * through a callback registered with Application.RegisterLogCallback on each subscription.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Landenor.Helpers
{
	/// <summary>
	/// Traces sent to the Unity log, to the default trace file and to every added trace file.
	/// A categorized trace is prefixed by "[category] ", which the category RegEx matches.
	/// </summary>
	public static class Trace
	{
		public const string DefaultCategory = "Default";
		public const string DefaultTraceFilename = "Trace.log";

		const RegexOptions regExOptions = RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant;

		/// <summary>
		/// The RegEx of each category, "Default" matches every trace.
		/// </summary>
		public static Dictionary<string, Regex> regExByCategory = new Dictionary<string, Regex>
		{
			{ DefaultCategory, new Regex( ".*", regExOptions ) }
		};

		static List<string> traceFiles = null;
		static object _lock = new object();

		static Application.LogCallback _unityLogCallback;
		/// <summary>
		/// Every Unity log message (traces and Debug messages), forwarded synchronously.
		/// </summary>
		public static event Application.LogCallback unityLogCallback
		{
			add
			{
				lock( _lock )
				{
					_unityLogCallback += value;
				}
				Initialize();
			}
			remove
			{
				lock( _lock )
				{
					_unityLogCallback -= value;
				}
			}
		}

		public static void Initialize()
		{
			Application.RegisterLogCallback( UnityLogCallback );
		}

		static void UnityLogCallback( string logString, string stackTrace, LogType type )
		{
			// Copying the delegate to a local before the null check keeps a concurrent remove from
			// nulling it between the check and the call.
			Application.LogCallback callback = _unityLogCallback;
			if( callback != null )
			{
				callback( logString, stackTrace, type );
			}
		}

		public static void AddTraceCategory( string category )
		{
			if( !regExByCategory.ContainsKey( category ) )
			{
				// Regex.Escape keeps the brackets literal; for category "Net" the pattern matches
				// traces starting with "[Net]".
				regExByCategory.Add( category, new Regex( "^" + Regex.Escape( "[" + category + "]" ), regExOptions ) );
			}
		}

		public static void RemoveTraceCategory( string category )
		{
			// The match-all Default entry cannot be removed through this method.
			if( category != DefaultCategory )
			{
				regExByCategory.Remove( category );
			}
		}

		/// <summary>
		/// Adds a trace file, emptied first.
		/// </summary>
		public static void AddTraceFile( string path )
		{
			lock( _lock )
			{
				OpenTraceFiles();
				OpenTraceFile( path );
			}
		}

		static void OpenTraceFiles()
		{
			if( traceFiles == null )
			{
				traceFiles = new List<string>();
				// The default file is opened first, whether the first use is AddTraceFile or a
				// trace.
				OpenTraceFile( Path.Combine( Application.persistentDataPath, DefaultTraceFilename ) );
			}
		}

		static void OpenTraceFile( string path )
		{
			// Relative paths resolve against the current directory, and two spellings of one file
			// are added once.
			path = Path.GetFullPath( path );
			if( traceFiles.Contains( path ) )
			{
				return;
			}
			try
			{
				// Writing empty text creates or truncates the file; a path that throws is logged
				// and left out of the list, so traces skip it.
				System.IO.File.WriteAllText( path, "" );
				traceFiles.Add( path );
			}
			catch( Exception e )
			{
				Debug.LogError( string.Format( "Trace.AddTraceFile() Unable to open {0} !\n{1}", path, e.Message ) );
			}
		}

		static void WriteTraceFiles( LogType type, string text )
		{
			lock( _lock )
			{
				OpenTraceFiles();
				// Each line holds the local time to the millisecond, the LogType in brackets, the
				// text and a newline.
				string line = string.Format( "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, type, text, Environment.NewLine );
				foreach( string path in traceFiles )
				{
					try
					{
						// An IOException on one file is ignored, so the remaining files still get
						// the line.
						System.IO.File.AppendAllText( path, line );
					}
					catch( IOException )
					{
					}
				}
			}
		}

		static string Categorize( string category, string msg )
		{
			return "[" + category + "] " + msg;
		}

		public static void Log( string msg )
		{
			WriteTraceFiles( LogType.Log, msg );
			Debug.Log( msg );
		}

		public static void Log( string category, string msg )
		{
			Log( Categorize( category, msg ) );
		}

		public static void Warning( string msg )
		{
			WriteTraceFiles( LogType.Warning, msg );
			Debug.LogWarning( msg );
		}

		public static void Warning( string category, string msg )
		{
			Warning( Categorize( category, msg ) );
		}

		public static void Error( string msg )
		{
			WriteTraceFiles( LogType.Error, msg );
			Debug.LogError( msg );
		}

		public static void Error( string category, string msg )
		{
			Error( Categorize( category, msg ) );
		}
	}
}
