/// <summary>
/// Single-value node; Kind comes from Module.p, and value is handled by SingleValueNode.
/// </summary>
public class ResourceText30:SingleValueNode{public ResourceText30(string value):base(value){Kind=Module.p<string>(-1942061344);}}
