/*
 * Passes flag, enabled-state and existence calls through to Options; CloseAsync sends a line built
 * from the first handler and a path, then loads and applies that path's settings.
 */
using Serilog;
using System.Linq;
using System.Threading.Tasks;

public partial class PageCache : IrcClientBase
{
	public async Task<bool> CheckExistsAsync(string key, string rightKey)
	{
		return await Options.CheckExistsAsync(key, rightKey).ConfigureAwait(false);
	}

	public async Task CloseAsync(string path)
	{
		// With no handlers registered, nothing is sent or loaded.
		if (Handlers.Count == 0)
			return;

		// Paths over 500 characters are logged and dropped before anything is sent.
		if (path.Length > 500)
		{
			Log.Error(string.Format("", Username, path.Length, path));
			return;
		}

		if (string.IsNullOrEmpty(path))
		{
			Log.Error("" + Username + "");
			return;
		}

		var handler = Handlers.First();

		await SendLineAsync("" + handler + "" + path);

		var settings = LoadSettings(path);

		// Settings are applied only when LoadSettings returns a non-null result.
		if (settings != null)
			ApplySettings(settings);
	}

	public async Task SaveStateAsync(string name)
	{
		// Clears the flag with value 0, whereas PublishAsync sets it with the caller's value.
		await Options.SetFlagAsync(name, false, 0);
	}

	public async Task PublishAsync(string name, int flag)
	{
		await Options.SetFlagAsync(name, true, flag);
	}

	public async Task DisableAsync(string name)
	{
		await Options.SetEnabledAsync(name, false).ConfigureAwait(false);
	}
}
