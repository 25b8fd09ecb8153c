using System;
using System.Linq;
using System.Threading.Tasks;
using Serilog;

public partial class StoreClient : CacheBase
{
	/// <summary>
	/// async void: exceptions thrown here are not observable by a caller and nothing awaits
	/// completion, so callers cannot order work after the subscription.
	/// </summary>
	private async void Dispatch(ViewerProfile options)
	{
		// Channel is the text before the first space; with no space the whole Description is used.
		var channel = options.Description.Split(new[] { ' ' })[0];

		if (string.Equals(options.Note, pathPrefix, StringComparison.OrdinalIgnoreCase))
		{
			try
			{
				await SubscribeAsync(channel);
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Channel subscription failed for {Channel}", channel);
			}
		}
		else if (dk != null)
		{
			var user = new BadgeSet();
			user._7qWzsXlNG1c42tSCaVheOWNo3Fj(options.Note);

			ScheduleExpiry(new UserChannelEventArgs
			{
				User = user,
				Channel = channel
			});
		}
	}

	private async Task<bool> KeyExistsAsync(string key, string section)
	{
		return await _R1p9VDts6mrDu5ehps8enoylISS._LDMOphKGZdbIjz5zUKYSko6F3PA(key, section).ConfigureAwait(false);
	}

	private async Task<bool> KeyMatchAsync(string key, string section)
	{
		return await _R1p9VDts6mrDu5ehps8enoylISS._pEwDj6O8eNMLI53Yh9LZTIRFlYaA(key, section).ConfigureAwait(false);
	}

	private async Task ReportFailureAsync(string filePath)
	{
		// Nothing is forwarded or parsed when no message is pending.
		if (pendingMessages.Count == 0)
			return;

		// Length is read only when filePath is not null; a null filePath falls through to the
		// null/empty check below and is logged there.
		if (filePath?.Length > 500)
		{
			Log.Error(string.Format(Module.r<string>(2004951703), logContext, filePath.Length, filePath));
			return;
		}

		if (string.IsNullOrEmpty(filePath))
		{
			Log.Error(Module.o<string>(1786758362) + logContext + Module.s<string>(773337639));
			return;
		}

		var firstMessage = pendingMessages.First();
		await _NTmSDRsZb07w0WfGiHuYJvfLrkE(Module.p<string>(-1648220983) + firstMessage + Module.p<string>(224901141) + filePath);

		// Status is raised only when the reply parses to a profile.
		var profile = ParseMessage(filePath);
		if (profile != null)
		{
			RaiseStatusChanged(profile);
		}
	}

	private async Task SaveAsync(string key)
	{
		await _R1p9VDts6mrDu5ehps8enoylISS._eWZ8AQYw18TuIXFgXmEYTwvyvCf(key, false, 0);
	}
}
