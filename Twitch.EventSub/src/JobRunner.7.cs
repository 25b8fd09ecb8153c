/*
 * Syncs a batch of entries through _client one at a time and stops at the first failure. It also
 * drains a message channel. RunBatchSyncAsync uses the _isRunning flag so only one batch runs at a
 * time. It passes the same owner id to every sync. Any early stop clears the flag and calls
 * OnSyncFailed. A full pass calls OnSyncCompleted and returns true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;

public partial class JobRunner
{
    private async Task<bool> RunBatchSyncAsync(List<EntryBase> entries)
    {
        // A call made while a batch is running returns false and changes neither _entries nor any
        // callback.
        if (_isRunning)
        {
            Log.Warning("");
            return false;
        }

        _isRunning = true;
        // Clearing first means _entries holds only this batch.
        _entries.Clear();
        _entries.AddRange(entries);

        var ownerId = _owner.Id;
        Logger.Debug(string.Format("", entries.Count));

        foreach (var entry in _entries)
        {
            try
            {
                if (!_isEnabled)
                {
                    Logger.Debug("");
                    _isRunning = false;
                    OnSyncFailed();
                    return false;
                }

                var batch = await _client.SyncAsync(entry.Title, entry.Detail, entry.Values, ownerId);

                // _isEnabled is checked again because it may have changed during the await; if it
                // is off, the fetched batch is discarded.
                if (!_isEnabled)
                {
                    Logger.Debug("");
                    _isRunning = false;
                    OnSyncFailed();
                    return false;
                }

                var record = batch.GetRecords().FirstOrDefault();

                // When no record comes back, an active entry is skipped and an inactive one fails
                // the whole batch.
                if (record == null)
                {
                    if (entry.IsActive)
                    {
                        continue;
                    }

                    Logger.Debug(string.Concat(new[] { "", entry.Title, "", entry.Detail, "" }));
                    _isRunning = false;
                    OnSyncFailed();
                    return false;
                }

                var title = record.GetTitle();

                // A title mismatch is only logged, and the loop goes on.
                if (entry.Title != title)
                {
                    Logger.Debug(string.Concat(new[] { "", entry.Title, "", entry.Detail, "", title }));
                }
            }
            catch (SyncRejectedException)
            {
                // Rejected, timeout and failure exceptions always end the batch. Only the skip
                // exception can continue, and only for an active entry.
                Logger.Debug(string.Concat(new[] { "", entry.Title, "", entry.Detail, "" }));
                _isRunning = false;
                OnSyncFailed();
                return false;
            }
            catch (SyncSkipException)
            {
                if (entry.IsActive)
                {
                    continue;
                }

                Logger.Debug(string.Concat(new[] { "", entry.Title, "", entry.Detail, "" }));
                _isRunning = false;
                OnSyncFailed();
                return false;
            }
            catch (SyncTimeoutException)
            {
                Logger.Debug(string.Concat(new[] { "", entry.Title, "", entry.Detail, "" }));
                _isRunning = false;
                OnSyncFailed();
                return false;
            }
            catch (SyncFailureException)
            {
                Logger.Debug(string.Concat(new[] { "", entry.Title, "", entry.Detail, "" }));
                _isRunning = false;
                OnSyncFailed();
                return false;
            }
        }

        _isRunning = false;
        OnSyncCompleted();
        return true;
    }

    private async Task ReadChannelAsync()
    {
        // WaitToReadAsync returns false once the channel is completed and empty, which ends the
        // loop. The inner loop drains buffered messages before waiting again.
        while (await _channel.Reader.WaitToReadAsync())
        {
            while (_channel.Reader.TryRead(out var message))
            {
                HandleMessage(message);
            }
        }
    }
}
