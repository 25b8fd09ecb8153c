/// <summary>
/// Single-value node; the base stores value, and Kind comes from Module.r.
/// </summary>
public class ResourceText11:SingleValueNode{public ResourceText11(string value):base(value){Kind=Module.r<string>(1841368094);}}
