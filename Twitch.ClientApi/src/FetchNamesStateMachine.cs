/*
 * Runs an async method that fetches a list of items through the owning loader and returns one
 * string per item. The first call builds the request URL around baseUrl and starts the fetch. If
 * the fetch is still pending, state 0 and the awaiter are stored, and the builder calls MoveNext
 * again when it completes. Both paths meet at GetResult, after which the items are projected to
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Serilog;

public partial class PageLoader
{
	private partial struct FetchNamesStateMachine : IAsyncStateMachine
	{
		void IAsyncStateMachine.MoveNext()
		{
			int num = this.state;
			PageLoader loader = this.owner;
			List<string> result;
			try
			{
				ConfiguredTaskAwaitable<List<_Pg59O4CkbemLklX7n0peStGibqp>>.ConfiguredTaskAwaiter taskAwaiter;
				if (num != 0)
				{
					// The URL is three pieces joined in order with baseUrl in the middle;
					// concatenation treats a null piece as empty.
					string text = JoinThree(Module.p<string>(-1424675528), this.baseUrl, Module.q<string>(-244014762));
					taskAwaiter = loader._EnLI3LbMYQ8RvZU0lCcw5eOzbDk<_Pg59O4CkbemLklX7n0peStGibqp>(text, -1).ConfigureAwait(false).GetAwaiter();
					if (!taskAwaiter.IsCompleted)
					{
						this.state = 0;
						this.awaiter = taskAwaiter;
						this.builder.AwaitUnsafeOnCompleted<ConfiguredTaskAwaitable<List<_Pg59O4CkbemLklX7n0peStGibqp>>.ConfiguredTaskAwaiter, FetchNamesStateMachine>(ref taskAwaiter, ref this);
						return;
					}
				}
				else
				{
					taskAwaiter = this.awaiter;
					// Clearing the stored awaiter and setting state -1 marks the machine as
					// running again before the result is read.
					this.awaiter = default(ConfiguredTaskAwaitable<List<_Pg59O4CkbemLklX7n0peStGibqp>>.ConfiguredTaskAwaiter);
					this.state = -1;
				}
				List<_Pg59O4CkbemLklX7n0peStGibqp> result2 = taskAwaiter.GetResult();
				// The item-to-string delegate is created once and cached in a static field, so
				// later runs reuse it.
				result = result2.Select(PageLoader.DelegateCache.ds ?? (PageLoader.DelegateCache.ds = new Func<_Pg59O4CkbemLklX7n0peStGibqp, string>(PageLoader.DelegateCache.dl._GLRPSHE0xLDMp1IuONPz9Sbbhee))).ToList<string>();
			}
			catch (Exception exception)
			{
				this.state = -2;
				this.builder.SetException(exception);
				return;
			}
			this.state = -2;
			this.builder.SetResult(result);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			this.builder.SetStateMachine(stateMachine);
		}

		internal static string JoinThree(string first, string second, string third)
		{
			return first + second + third;
		}
	}
}
