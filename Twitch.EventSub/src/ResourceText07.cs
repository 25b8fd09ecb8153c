/// <summary>
/// Single-value node; Kind is set from Module.r with a fixed number.
/// </summary>
public class ResourceText07:SingleValueNode{public ResourceText07(string value):base(value){Kind=Module.r<string>(-1321870971);}}
