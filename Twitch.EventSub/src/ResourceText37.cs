/// <summary>
/// Pair node that also sets Label from Module.o and sets IsSynced to true.
/// </summary>
public class ResourceText37:PairNode{public ResourceText37(string first,string second):base(first,second){Kind=Module.q<string>(-1321463338);Label=Module.o<string>(1758725875);IsSynced=true;}}
