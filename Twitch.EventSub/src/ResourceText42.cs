/// <summary>
/// Passes both strings to SwappedPairNode unchanged, then sets Kind from Module.s.
/// </summary>
public class ResourceText42:SwappedPairNode{public ResourceText42(string first,string second):base(first,second){Kind=Module.s<string>(134877984);}}
