/// <summary>
/// Single-value node whose Kind comes from Module.p with a fixed argument.
/// </summary>
public class ResourceText19:SingleValueNode{public ResourceText19(string value):base(value){Kind=Module.p<string>(1712100852);}}
