/// <summary>
/// Single-value node whose Kind is set from Module.p after the base constructor runs.
/// </summary>
public class ResourceText36:SingleValueNode{public ResourceText36(string value):base(value){Kind=Module.p<string>(298180613);}}
