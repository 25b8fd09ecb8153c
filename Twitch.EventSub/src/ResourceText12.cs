/// <summary>
/// Single-value node; the base stores value, and Kind comes from Module.p.
/// </summary>
public class ResourceText12:SingleValueNode{public ResourceText12(string value):base(value){Kind=Module.p<string>(-13718874);}}
