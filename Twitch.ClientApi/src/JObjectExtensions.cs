using Newtonsoft.Json.Linq;

public static class JObjectExtensions
{
    public static void DeepMerge(this JObject target, JObject source) => target.Merge(source);
}
