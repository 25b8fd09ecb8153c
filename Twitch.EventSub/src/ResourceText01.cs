/// <summary>
/// Single-value node whose Kind comes from Module.p with a fixed number.
/// </summary>
public class ResourceText01:SingleValueNode{public ResourceText01(string value):base(value){Kind=Module.p<string>(129670121);}}
