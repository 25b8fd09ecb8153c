/// <summary>
/// Single-value node; Kind comes from Module.p, and value is handled by SingleValueNode.
/// </summary>
public class ResourceText24:SingleValueNode{public ResourceText24(string value):base(value){Kind=Module.p<string>(1740185934);}}
