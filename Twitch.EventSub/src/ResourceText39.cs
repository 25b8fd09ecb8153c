/// <summary>
/// Pair node with Kind and Label both from Module.q and IsSynced set to true.
/// </summary>
public class ResourceText39:PairNode{public ResourceText39(string first,string second):base(first,second){Kind=Module.q<string>(186285218);Label=Module.q<string>(-1516920755);IsSynced=true;}}
