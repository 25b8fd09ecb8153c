/// <summary>
/// The last SwappedPairNode kind; after the base constructor, Kind is set from Module.o.
/// </summary>
public class ResourceText44:SwappedPairNode{public ResourceText44(string first,string second):base(first,second){Kind=Module.o<string>(-186210065);}}
