/// <summary>
/// Single-value node; the base stores value, and Kind comes from Module.s.
/// </summary>
public class ResourceText13:SingleValueNode{public ResourceText13(string value):base(value){Kind=Module.s<string>(1156406144);}}
