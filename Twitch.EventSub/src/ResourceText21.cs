/// <summary>
/// Single-value node whose Kind comes from Module.r with a fixed argument.
/// </summary>
public class ResourceText21:SingleValueNode{public ResourceText21(string value):base(value){Kind=Module.r<string>(-1356093082);}}
