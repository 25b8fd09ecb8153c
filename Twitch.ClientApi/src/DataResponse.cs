/*
 * Wraps the JSON "data" array; the list starts empty, so a missing key gives no items rather than
 * null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class DataResponse<T>
{
    [JsonProperty("data")]
    public List<T> Data
    {
        get
        {
            return _data;
        }
        set
        {
            _data = value;
        }
    }

    private List<T> _data = new List<T>();
}
