/*
 * Holds one subscription record from JSON: the subscriber, the tier and plan name, and optional
 * gifter details.
 */
using Newtonsoft.Json;

public class Subscription
{
    /// <summary>
    /// IsGift and the gifter fields are set independently; the gifter strings stay null when their
    /// keys are absent, whatever IsGift says.
    /// </summary>
    private bool _isGift;
    /// <summary>
    /// The tier is kept as a raw string with no parsing or validation.
    /// </summary>
    private string _tier;
    private string _planName;
    private string _userId;
    private string _display;
    private string _userLogin;
    private string _gifterId;
    private string _gifterLogin;
    private string _gifterNickname;

    [JsonProperty("is_gift")]
    public bool IsGift
    {
        get
        {
            return _isGift;
        }
        set
        {
            _isGift = value;
        }
    }

    [JsonProperty("tier")]
    public string Tier
    {
        get
        {
            return _tier;
        }
        set
        {
            _tier = value;
        }
    }

    [JsonProperty("plan_name")]
    public string PlanName
    {
        get
        {
            return _planName;
        }
        set
        {
            _planName = value;
        }
    }

    /// <summary>
    /// Only string ids are stored here; nothing in this class resolves them to user objects.
    /// </summary>
    [JsonProperty("user_id")]
    public string UserId
    {
        get
        {
            return _userId;
        }
        set
        {
            _userId = value;
        }
    }

    /// <summary>
    /// The property name differs from its JSON key "user_name". Renaming the property is harmless,
    /// but the attribute string must still match the payload.
    /// </summary>
    [JsonProperty("user_name")]
    public string Display
    {
        get
        {
            return _display;
        }
        set
        {
            _display = value;
        }
    }

    [JsonProperty("user_login")]
    public string UserLogin
    {
        get
        {
            return _userLogin;
        }
        set
        {
            _userLogin = value;
        }
    }

    [JsonProperty("gifter_id")]
    public string GifterId
    {
        get
        {
            return _gifterId;
        }
        set
        {
            _gifterId = value;
        }
    }

    [JsonProperty("gifter_login")]
    public string GifterLogin
    {
        get
        {
            return _gifterLogin;
        }
        set
        {
            _gifterLogin = value;
        }
    }

    /// <summary>
    /// Likewise maps to "gifter_name" rather than to a key that matches GifterNickname.
    /// </summary>
    [JsonProperty("gifter_name")]
    public string GifterNickname
    {
        get
        {
            return _gifterNickname;
        }
        set
        {
            _gifterNickname = value;
        }
    }
}
