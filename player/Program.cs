/*
 * Checks the first argument against SceneList's scene names and the optional second against the
 * file system, printing a message and returning 1 on either failure. It then builds the scene and
 * hands commands from the file or standard input to Commands.Run.
 */
using System;
using System.IO;
using System.Linq;

namespace Player
{
	public static class Program
	{
		// dotnet run --project player -- <Scene> [file]
		public static int Main( string[] args )
		{
			if( args.Length == 0 || !SceneList.names.Contains( args[0], StringComparer.OrdinalIgnoreCase ) )
			{
				Console.WriteLine( ( args.Length == 0 ? "usage: player <Scene> [file]" : "unknown scene " + args[0] ) + "; scenes: " + string.Join( ", ", SceneList.names ) );
				return 1;
			}
			var file = args.Length > 1 ? Path.GetFullPath( args[1] ) : null;
			if( file != null && !File.Exists( file ) )
			{
				Console.WriteLine( "no file " + file );
				return 1;
			}
			SceneList.Load( args[0] );
			// Echo is on unless commands are typed at a live console.
			Commands.echo = file != null || Console.IsInputRedirected;
			using( var input = file != null ? new StreamReader( file ) : null )
				Commands.Run( input ?? Console.In );
			return 0;
		}
	}
}
