/// <summary>
/// Passes first and second unchanged to PairNode, then sets Kind from Module.r.
/// </summary>
public class ResourceText33:PairNode{public ResourceText33(string first,string second):base(first,second){Kind=Module.r<string>(-1368537486);}}
