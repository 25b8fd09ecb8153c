/// <summary>
/// Passes both strings to PairNode in order, then sets Kind from Module.o.
/// </summary>
public class ResourceText31:PairNode{public ResourceText31(string first,string second):base(first,second){Kind=Module.o<string>(2126994435);}}
