/*
 * Feeds whole command scripts to the player's command reader in this process and checks both what
 * it prints and the world it leaves behind. Run captures the console, so a test can search the
 * printed get results and the "? " error lines.
 */
using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class PlayerTests
	{
		/// <summary>
		/// Console.Out points at a string writer only while the script runs; the finally puts the
		/// real console back even when a command throws, so later tests print normally.
		/// </summary>
		static string Run( string script )
		{
			var console = Console.Out;
			var output = new StringWriter();
			Console.SetOut( output );
			try
			{
				Commands.Run( new StringReader( script ) );
			}
			finally
			{
				Console.SetOut( console );
			}
			return output.ToString();
		}

		[Fact]
		public void AScriptBuildsSetsGetsAndRunsFrames()
		{
			Host.Reset();
			var output = Run( "# a scene by hand\nnew World\nnew World/Traces\n\nadd World/Traces Landenor.Helpers.TracesManager\n"
				+ "set World/Transform.position 1,0,0\nset World/Traces/Transform.localPosition.y 2  # a struct member\n"
				+ "get World/Traces/Transform.position\nset World/Traces/TracesManager.maxWindows 2\n"
				+ "key LeftControl+LeftAlt+G\nkey LeftControl+LeftAlt+G\nkey LeftControl+LeftAlt+G\nget World/Traces/TracesManager.windowsVisibleCount\n" );
			Assert.Contains( "World/Traces/Transform.position = 1,2,0", output );
			Assert.Contains( "World/Traces/TracesManager.windowsVisibleCount = 2", output );
			Assert.Equal( 4, Time.frameCount );
		}

		[Fact]
		public void AnUnreadableCommandSaysWhyAndTheRunGoesOnUntilQuit()
		{
			Host.Reset();
			var output = Run( "jump 3\nnew A\nget Nowhere/Transform.position\nset A/Transform.position 1,x,3\n"
				+ "set A/Transform.nothing 1\ncall A/Transform.Translate 1\nset A/Transform.position 1,2,3\nget A/Transform.position\nquit\nnew B\n" );
			Assert.Equal( 5, output.Split( '\n' ).Count( line => line.StartsWith( "? " ) ) );
			Assert.Contains( "A/Transform.position = 1,2,3", output );
			Assert.Null( Host.Find( "B" ) );
		}
	}
}
