/// <summary>
/// Single-value node; Kind comes from Module.p, and value is handled by SingleValueNode.
/// </summary>
public class ResourceText26:SingleValueNode{public ResourceText26(string value):base(value){Kind=Module.p<string>(-1984188967);}}
