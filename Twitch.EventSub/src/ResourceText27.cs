/// <summary>
/// Single-value node; Kind comes from Module.r, and value is handled by SingleValueNode.
/// </summary>
public class ResourceText27:SingleValueNode{public ResourceText27(string value):base(value){Kind=Module.r<string>(-829405088);}}
