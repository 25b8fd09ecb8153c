/// <summary>
/// Single-value node; Kind comes from Module.s, and value is handled by SingleValueNode.
/// </summary>
public class ResourceText25:SingleValueNode{public ResourceText25(string value):base(value){Kind=Module.s<string>(-464287225);}}
