/// <summary>
/// Single-value node whose Kind comes from Module.r; value goes to base.
/// </summary>
public class ResourceText08:SingleValueNode{public ResourceText08(string value):base(value){Kind=Module.r<string>(562268680);}}
