/*
 * Extends Viewer with broadcaster fields mapped to JSON keys. It adds two computed flags that
 * compare BroadcasterType with fixed strings, and neither flag is serialized.
 */
using Newtonsoft.Json;
using System;

public class BroadcasterProfile : Viewer
{
    private string _broadcasterType;
    private DateTime _createdAt;
    private string _description;
    private string _profileImageUrl;
    private string _offlineImageUrl;

    [JsonProperty("broadcaster_type")]
    public string BroadcasterType
    {
        get
        {
            return _broadcasterType;
        }
        set
        {
            _broadcasterType = value;
        }
    }

    [JsonProperty("created_at")]
    public DateTime CreatedAt
    {
        get
        {
            return _createdAt;
        }
        set
        {
            _createdAt = value;
        }
    }

    /// <summary>
    /// JsonIgnore keeps this derived flag out of both serialization and deserialization, and it is
    /// recomputed on each read.
    /// </summary>
    [JsonIgnore]
    public bool HasBroadcasterTypeOne
    {
        get
        {
            // The match is ordinal and case-insensitive, so a difference in letter case still
            // counts as equal; a null BroadcasterType gives false unless the other value is also
            // null.
            return EqualsIgnoreCase(BroadcasterType, Module.o<string>(1950690993), StringComparison.OrdinalIgnoreCase);
        }
    }

    [JsonIgnore]
    public bool HasBroadcasterTypeTwo
    {
        get
        {
            return EqualsIgnoreCase(BroadcasterType, Module.p<string>(669869673), StringComparison.OrdinalIgnoreCase);
        }
    }

    [JsonProperty("description")]
    public string Description
    {
        get
        {
            return _description;
        }
        set
        {
            _description = value;
        }
    }

    [JsonProperty("profile_image_url")]
    public string ProfileImageUrl
    {
        get
        {
            return _profileImageUrl;
        }
        set
        {
            _profileImageUrl = value;
        }
    }

    [JsonProperty("offline_image_url")]
    public string OfflineImageUrl
    {
        get
        {
            return _offlineImageUrl;
        }
        set
        {
            _offlineImageUrl = value;
        }
    }

    /// <summary>
    /// Delegates to string.Equals, so case handling comes entirely from the comparison argument;
    /// two nulls are equal, and a single null is not.
    /// </summary>
    internal static bool EqualsIgnoreCase(string first, string second, StringComparison comparison)
    {
        return string.Equals(first, second, comparison);
    }
}
