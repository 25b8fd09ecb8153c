/*
 * Runs an async fetch of records through the owning loader. The first call builds a query from the
 * API key, an optional date range and a page size. It then either skips the request, fetches
 * without a cap, or fetches and trims the result to limit. States 0 and 1 record which of the two
 * fetches was suspended, so resuming knows whether to trim. Any exception ends the task as
 * faulted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;

public partial class PageLoader
{
	[StructLayout(LayoutKind.Auto)]
	private struct FetchRecordsStateMachine : IAsyncStateMachine
	{
		void IAsyncStateMachine.MoveNext()
		{
			int num = this.state;
			PageLoader loader = this.owner;
			List<Record> list;
			try
			{
				ConfiguredTaskAwaitable<List<Record>>.ConfiguredTaskAwaiter taskAwaiter;
				List<Record> records;
				if (num == 0)
				{
					taskAwaiter = this.awaiter;
					this.awaiter = default(ConfiguredTaskAwaitable<List<Record>>.ConfiguredTaskAwaiter);
					this.state = -1;
					records = taskAwaiter.GetResult();
				}
				else if (num == 1)
				{
					taskAwaiter = this.awaiter;
					this.awaiter = default(ConfiguredTaskAwaitable<List<Record>>.ConfiguredTaskAwaiter);
					this.state = -1;
					records = taskAwaiter.GetResult();
					// Resuming from the capped fetch trims to limit, the same as the path that
					// completes at once below.
					records = records.Take(this.limit).ToList<Record>();
				}
				else
				{
					Dictionary<string, string> dictionary = new Dictionary<string, string>();
					dictionary.Add(Module.o<string>(-2093721720), this.apiKey);
					// The range is sent only when both dates are set; a single date on its own is
					// ignored.
					if (this.fromDate != default(DateTime) && this.toDate != default(DateTime))
					{
						// Invariant culture keeps the date text the same whatever the current
						// thread's culture is.
						dictionary.Add(Module.q<string>(-439472179), this.fromDate.ToString(Module.s<string>(-795146621), InvariantDateFormat()));
						dictionary.Add(Module.q<string>(1809022273), this.toDate.ToString(Module.s<string>(-795146621), InvariantDateFormat()));
					}
					// Asks for ten more than the limit, capped at 100: limit 5 gives 15, limit 89
					// gives 99, and limit 90 or -1 gives 100.
					int count = (this.limit <= -1 || this.limit >= 90) ? 100 : (this.limit + 10);
					dictionary.Add(Module.p<string>(1582754398), count.ToString());
					string url = ConcatPair(Module.q<string>(516423707), BuildQueryString(dictionary));
					// -1 means no cap: the result is not trimmed, and a suspension resumes at
					// state 0.
					if (this.limit == -1)
					{
						taskAwaiter = loader._EnLI3LbMYQ8RvZU0lCcw5eOzbDk<Record>(url, -1).ConfigureAwait(false).GetAwaiter();
						if (!taskAwaiter.IsCompleted)
						{
							this.state = 0;
							this.awaiter = taskAwaiter;
							this.builder.AwaitUnsafeOnCompleted<ConfiguredTaskAwaitable<List<Record>>.ConfiguredTaskAwaiter, FetchRecordsStateMachine>(ref taskAwaiter, ref this);
							return;
						}
						records = taskAwaiter.GetResult();
					}
					else if (this.limit <= 0)
					{
						records = new List<Record>();
					}
					else
					{
						taskAwaiter = loader._EnLI3LbMYQ8RvZU0lCcw5eOzbDk<Record>(url, this.limit).ConfigureAwait(false).GetAwaiter();
						if (!taskAwaiter.IsCompleted)
						{
							this.state = 1;
							this.awaiter = taskAwaiter;
							this.builder.AwaitUnsafeOnCompleted<ConfiguredTaskAwaitable<List<Record>>.ConfiguredTaskAwaiter, FetchRecordsStateMachine>(ref taskAwaiter, ref this);
							return;
						}
						records = taskAwaiter.GetResult();
						records = records.Take(this.limit).ToList<Record>();
					}
				}
				// An empty result is swapped for a new empty list, so the list returned by the
				// fetch is passed on only when it holds items.
				list = (records.Count > 0) ? records : new List<Record>();
			}
			catch (Exception exception)
			{
				this.state = -2;
				this.builder.SetException(exception);
				return;
			}
			this.state = -2;
			this.builder.SetResult(list);
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
		{
			this.builder.SetStateMachine(stateMachine);
		}

		internal static DateTimeFormatInfo InvariantDateFormat()
		{
			return DateTimeFormatInfo.InvariantInfo;
		}

		internal static string BuildQueryString(IDictionary<string, string> parameters)
		{
			return QueryBuilder._CzP8tNBtx7p9zbqKvnxPGOVaS4e(parameters);
		}

		internal static string ConcatPair(string first, string second)
		{
			return first + second;
		}

		public int state;

		public AsyncTaskMethodBuilder<List<Record>> builder;

		public string apiKey;

		public DateTime fromDate;

		public DateTime toDate;

		/// <summary>
		/// -1 fetches without a cap, a positive value caps the result, and any other value yields
		/// an empty list.
		/// </summary>
		public int limit;

		public PageLoader owner;

		private ConfiguredTaskAwaitable<List<Record>>.ConfiguredTaskAwaiter awaiter;
	}
}
