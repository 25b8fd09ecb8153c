/// <summary>
/// Single-value node; Kind comes from Module.p, and value is handled by SingleValueNode.
/// </summary>
public class ResourceText28:SingleValueNode{public ResourceText28(string value):base(value){Kind=Module.p<string>(-1613155731);}}
