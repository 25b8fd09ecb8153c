/// <summary>
/// Pair node with IsSynced set to true; its Label call matches ResourceText40.
/// </summary>
public class ResourceText38:PairNode{public ResourceText38(string first,string second):base(first,second){Kind=Module.s<string>(14424457);Label=Module.p<string>(2024000339);IsSynced=true;}}
