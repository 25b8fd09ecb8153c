/// <summary>
/// A SwappedPairNode built like ResourceText42, with Kind taken from Module.p.
/// </summary>
public class ResourceText43:SwappedPairNode{public ResourceText43(string first,string second):base(first,second){Kind=Module.p<string>(-1171909790);}}
