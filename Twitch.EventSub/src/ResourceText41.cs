/// <summary>
/// The only single-value node here that also sets a Label and sets IsSynced to true.
/// </summary>
public class ResourceText41:SingleValueNode{public ResourceText41(string value):base(value){Kind=Module.r<string>(-1591149811);Label=Module.r<string>(1424718071);IsSynced=true;}}
