/// <summary>
/// Single-value node with its Kind fixed by a Module.p call.
/// </summary>
public class ResourceText10:SingleValueNode{public ResourceText10(string value):base(value){Kind=Module.p<string>(728347598);}}
