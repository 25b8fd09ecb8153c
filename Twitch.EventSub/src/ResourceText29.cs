/// <summary>
/// Single-value node; Kind comes from Module.r, and value is handled by SingleValueNode.
/// </summary>
public class ResourceText29:SingleValueNode{public ResourceText29(string value):base(value){Kind=Module.r<string>(1647330396);}}
