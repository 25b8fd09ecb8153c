/*
 * Turns the reply of the channel-raid mutation into a flat object by copying the fields under
 * data.setChannelRaid into same-named properties; the parameterless constructor leaves every
 * property at its default.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace Twitch.ClientApi.Models
{
    public class RaidResponse
    {
        public RaidResponse()
        {
        }

        /// <summary>
        /// Expects one entry of the reply array; each value is converted to string or int at
        /// runtime through dynamic binding.
        /// </summary>
        public RaidResponse(dynamic raid)
        {
            dynamic succ = raid.data;
            dynamic succ2 = succ.setChannelRaid;
            successfulType = succ2.successfulType;
            raidedDisplayName = succ2.raidedDisplayName;
            cooldownSeconds = succ2.cooldownSeconds;
            cooldownType = succ2.cooldownType;
            raidedLogin = succ2.raidedLogin;
            error = succ2.error;
        }
        public string successfulType { get; set; }
        public string raidedDisplayName { get; set; }
        public int cooldownSeconds { get; set; }
        public string cooldownType { get; set; }
        public string raidedLogin { get; set; }
        public string error { get; set; }


    }
}
