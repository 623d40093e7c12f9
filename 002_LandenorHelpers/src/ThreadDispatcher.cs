using System;
using System.Collections.Generic;
using Landenor.Helpers.DesignPatterns;

namespace Landenor.Helpers
{
	/// <summary>
	/// Work queued from any thread with Dispatch(action), run on the thread calling Dispatch().
	/// </summary>
	public class ThreadDispatcher : IDispatcher<Action>
	{
		protected Queue<Action> actions = new Queue<Action>();

		public void Dispatch( Action action )
		{
			lock( actions )
			{
				actions.Enqueue( action );
			}
		}

		public void Dispatch()
		{
			while( true )
			{
				Action action;
				lock( actions )
				{
					if( actions.Count == 0 )
					{
						return;
					}
					action = actions.Dequeue();
				}
				action();
			}
		}
	}
}
