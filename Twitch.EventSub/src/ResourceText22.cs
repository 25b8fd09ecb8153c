/// <summary>
/// Single-value node whose Kind comes from Module.r with a different fixed argument.
/// </summary>
public class ResourceText22:SingleValueNode{public ResourceText22(string value):base(value){Kind=Module.r<string>(1054734563);}}
