/// <summary>
/// Pair node that shares its Label argument with ResourceText38 but has its own Kind.
/// </summary>
public class ResourceText40:PairNode{public ResourceText40(string first,string second):base(first,second){Kind=Module.o<string>(-333517489);Label=Module.p<string>(2024000339);IsSynced=true;}}
