/// <summary>
/// Single-value node; Kind comes from Module.p, and value is handled by SingleValueNode.
/// </summary>
public class ResourceText23:SingleValueNode{public ResourceText23(string value):base(value){Kind=Module.p<string>(1397237780);}}
