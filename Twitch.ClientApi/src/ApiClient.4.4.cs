/*
 * Builds a viewer list for the target by fetching batch records plus two further viewer
 * collections keyed by the target, then giving each record one role in fixed priority: the target
 * itself becomes Broadcaster, a match in the first collection Moderator, a match in the second
 * Subscriber, otherwise Normal. If no record matched the target, the target is inserted at the
 * front. A separate public method fetches an envelope of chat users and returns its items as a
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Twitch.Common.Enums;

public partial class ApiClient
{
	private async Task<List<Viewer>> GetViewersAsync(Viewer target)
	{
		string url = string.Concat(new string[5]
		{
			Module.o<string>(-1646319307),
			target._NIcL4yJju6GUwq3bQnftpUIFxhl(),
			Module.o<string>(-895453660),
			target._NIcL4yJju6GUwq3bQnftpUIFxhl(),
			Module.q<string>(254378886)
		});
		List<BatchItem> records = await _HDz0J5AU3ydX6Vul9BYZfP2AGmR<BatchItem>(url, -1);
		IEnumerable<Viewer> existing = await _cHAcZaaFRjzDU3FaJEsHdAPasQH(target._NIcL4yJju6GUwq3bQnftpUIFxhl()).ConfigureAwait(false);
		IEnumerable<Viewer> subscribers = await _ctSjXcS97uWQ65uvaCX9ylG9DeJ(target._NIcL4yJju6GUwq3bQnftpUIFxhl()).ConfigureAwait(false);
		List<Viewer> viewers = new List<Viewer>();
		// Cleared once a record equals the target, so the target is not inserted a second time
		// below.
		bool addTarget = true;
		if (records.Count > 0)
		{
			foreach (BatchItem record in records)
			{
				ViewerHolder holder = new ViewerHolder();
				Viewer viewer = new Viewer();
				viewer._7qWzsXlNG1c42tSCaVheOWNo3Fj(record._Sgv8p8Mnnx1iWua2vUxLT9LJbkk);
				viewer._wwJ3MgfdiIBlEgFCU1rDVGQbpYeA(record._WigajWfvGcT6vi3qHyUez174AAH);
				viewer._XwjnR8IBQOf0jiG2yIO78Bjaig0(record._FO2d83la5Xef4IPV0fo5yfC9LDT);
				holder._Z1V74wg7SDUZlAjaMffefaMuV8O = viewer;
				// The checks run in order, so a record found in both collections becomes
				// Moderator, never Subscriber.
				if (holder._Z1V74wg7SDUZlAjaMffefaMuV8O._NIcL4yJju6GUwq3bQnftpUIFxhl() == target._NIcL4yJju6GUwq3bQnftpUIFxhl())
				{
					holder._Z1V74wg7SDUZlAjaMffefaMuV8O._P5RV0FWaqh2PcSckM1LrqnoSiOm(ViewerRole.Broadcaster);
					addTarget = false;
				}
				else if (existing.Any(holder._P5MVV2TBYFYXJdYQIjpBguIE3GI))
				{
					holder._Z1V74wg7SDUZlAjaMffefaMuV8O._P5RV0FWaqh2PcSckM1LrqnoSiOm(ViewerRole.Moderator);
				}
				else if (subscribers.Any(holder._afkMlA4C4vOE6lWRsezlCQZjuR6))
				{
					holder._Z1V74wg7SDUZlAjaMffefaMuV8O._P5RV0FWaqh2PcSckM1LrqnoSiOm(ViewerRole.Subscriber);
				}
				else
				{
					holder._Z1V74wg7SDUZlAjaMffefaMuV8O._P5RV0FWaqh2PcSckM1LrqnoSiOm(ViewerRole.Normal);
				}
				viewers.Add(holder._Z1V74wg7SDUZlAjaMffefaMuV8O);
			}
		}
		if (addTarget)
		{
			// With zero records the result is just the target.
			viewers.Insert(0, target);
		}
		return viewers;
	}

	public async Task<List<ChatUser>> GetChatUsersAsync()
	{
		string url = Module.p<string>(1045678990);
		Envelope<ChatUser> envelope = await _hiLAilVZmhaRGSeDw4zlBNJPNrK<Envelope<ChatUser>>(url).ConfigureAwait(false);
		// ToList copies the envelope's items into a new list.
		return envelope._ZEgceyP2ID8mGv8bYF1XEobhaOC.ToList();
	}
}
