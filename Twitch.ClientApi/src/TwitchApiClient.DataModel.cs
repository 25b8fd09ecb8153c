using Newtonsoft.Json;
using Twitch.Common.Models.Api;
using Twitch.Common.Models;
using Twitch.Common.Models.Api.Extension;

public partial class TwitchApiClient
{
   
       
}
