/*
 * Describes a stream tag from JSON: its id under "tag_id", an automatic flag, and name and
 * description dictionaries keyed by string.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class StreamTag
{
    private string _id;
    private bool _isAuto;
    /// <summary>
    /// Both dictionaries stay null when their keys are absent, so readers must check before
    /// indexing.
    /// </summary>
    private Dictionary<string, string> _localizationNames;
    private Dictionary<string, string> _localizationDescriptions;

    /// <summary>
    /// Maps to "tag_id" rather than "id", unlike the other records here.
    /// </summary>
    [JsonProperty("tag_id")]
    public string Id
    {
        get
        {
            return _id;
        }
        set
        {
            _id = value;
        }
    }

    /// <summary>
    /// Defaults to false when "is_auto" is missing.
    /// </summary>
    [JsonProperty("is_auto")]
    public bool IsAuto
    {
        get
        {
            return _isAuto;
        }
        set
        {
            _isAuto = value;
        }
    }

    [JsonProperty("localization_names")]
    public Dictionary<string, string> LocalizationNames
    {
        get
        {
            return _localizationNames;
        }
        set
        {
            _localizationNames = value;
        }
    }

    [JsonProperty("localization_descriptions")]
    public Dictionary<string, string> LocalizationDescriptions
    {
        get
        {
            return _localizationDescriptions;
        }
        set
        {
            _localizationDescriptions = value;
        }
    }
}
