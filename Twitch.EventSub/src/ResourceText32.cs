/// <summary>
/// A pair node built like ResourceText31, with a different Module.o argument for Kind.
/// </summary>
public class ResourceText32:PairNode{public ResourceText32(string first,string second):base(first,second){Kind=Module.o<string>(2090167579);}}
