/*
 * Keeps the state of an async method that yields a record list: its resume point, builder, two
 * filters, a date range, a count cap, the owning loader and the pending awaiter.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

public partial class PageLoader
{
	[StructLayout(LayoutKind.Auto)]
	private partial struct ExportRecordsStateMachine : IAsyncStateMachine
	{
		public int State;

		public AsyncTaskMethodBuilder<List<Record>> Builder;

		public string FirstFilter;

		public string SecondFilter;

		public DateTime FromDate;

		public DateTime CutoffDate;

		public int MaxCount;

		public PageLoader Owner;

		private ConfiguredTaskAwaitable<List<Record>>.ConfiguredTaskAwaiter Awaiter;
	}
}
