/*
 * Registers a batch of event subscriptions through the API one at a time, and feeds queued
 * messages into the state machine. SubscribeAsync uses a flag so that a second call returns false
 * while one is still in progress. It replaces the stored subscription list with the given one and
 * closes the connection at the first known API failure. It raises OnSubscriptionsCreated only
 * after every subscription call has succeeded. ProcessMessagesAsync hands each message read from
 * the channel to RunStateMachine in arrival order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Serilog;
using Twitch.Common.Exceptions;

public partial class EventStateMachine
{
    #region Private Methods

    private async Task<bool> SubscribeAsync(List<EventSubSubscription> subscriptions)
    {
        // A call made while another is still awaiting the API returns false at once and leaves the
        // stored list untouched.
        if (_isSubscribing)
        {
            Log.Warning(Module.r<string>(819596232));
            return false;
        }

        _isSubscribing = true;
        // The stored list is cleared and refilled before any API call, so after a failure it still
        // holds the whole requested batch, not just the entries that were created.
        _subscriptions.Clear();
        _subscriptions.AddRange(subscriptions);
        var userId = _user.Id;
        _logger.Debug(string.Format(Module.s<string>(-1602421092), subscriptions.Count));
        // Subscriptions are created in sequence. With three entries where the second fails, the
        // first stays created, the third is never tried, and the method returns false.
        foreach (var subscription in _subscriptions)
            try
            {
                await _api.CreateEventSubSubscriptionAsync(subscription.Type, subscription.Version,
                    subscription.Condition, userId);
            }
            catch (TwitchApiUnauthorized)
            {
                _logger.Debug(Module.r<string>(1270463859)
                              + subscription.Type
                              + Module.s<string>(-1753322445)
                              + subscription.Version
                              + Module.q<string>(-2077120735));
                _isSubscribing = false;
                CloseConnection();
                return false;
            }
            catch (TwitchApiError)
            {
                _logger.Debug(Module.s<string>(-1868426416)
                              + subscription.Type
                              + Module.r<string>(354184488)
                              + subscription.Version
                              + Module.q<string>(1668026491));
                _isSubscribing = false;
                CloseConnection();
                return false;
            }
            catch (RateLimitExceededException)
            {
                _logger.Debug(Module.s<string>(-1868426416)
                              + subscription.Type
                              + Module.r<string>(354184488)
                              + subscription.Version
                              + Module.r<string>(1808596188));
                _isSubscribing = false;
                CloseConnection();
                return false;
            }
            catch (TwitchApiServerError)
            {
                _logger.Debug(Module.s<string>(-1868426416)
                              + subscription.Type
                              + Module.u<string>(666232607)
                              + subscription.Version
                              + Module.r<string>(-630362687));
                _isSubscribing = false;
                CloseConnection();
                return false;
            }
            catch
            {
                // Any other exception resets the flag so later calls are not blocked, then
                // propagates to the caller without closing the connection.
                _isSubscribing = false;
                throw;
            }

        _isSubscribing = false;
        OnSubscriptionsCreated();
        return true;
    }

    private async Task ProcessMessagesAsync()
    {
        // Runs until the channel's writer completes, and the inner loop empties everything
        // buffered before it waits again.
        while (await messageChannel.Reader.WaitToReadAsync())
        {
            while (messageChannel.Reader.TryRead(out var message))
            {
                RunStateMachine(message);
            }
        }
    }

    #endregion
}
