using System;
using Newtonsoft.Json;

/// <summary>The badge image object.</summary>
[Serializable()]
public class BadgeImage
{
    #region Private Fields
    /// <summary>
    /// Because the class is [Serializable], binary serialization stores these private field names.
    /// Renaming them breaks reading previously serialized data, even though the JSON names stay the
    /// same.
    /// </summary>
    private string _name;
    private string _imageUrl;
    private string _type;
    #endregion

    /// <summary>Gets or sets the name of the badge.</summary>
    /// <value>The badge name.</value>
    [JsonProperty("name")]
    public string Name {
        get { return _name; }
        set { _name = value; }
    }
    
    /// <summary>Gets or sets the image URL.</summary>
    /// <value>The badge image URL.</value>
    [JsonProperty("imageUrl")]
    public string ImageUrl {
        get { return _imageUrl; }
        set { _imageUrl = value; }
    }
    
    /// <summary>Gets or sets the type of the badge.</summary>
    /// <value>The badge type.</value>
    [JsonProperty("type")]
    public string Type {
        get { return _type; }
        set { _type = value; }
    }
}
