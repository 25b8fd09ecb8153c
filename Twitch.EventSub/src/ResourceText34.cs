/// <summary>
/// Pair node like ResourceText33, but with a different Module.r argument for Kind.
/// </summary>
public class ResourceText34:PairNode{public ResourceText34(string first,string second):base(first,second){Kind=Module.r<string>(1117531301);}}
