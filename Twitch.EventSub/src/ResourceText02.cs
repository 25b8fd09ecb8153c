/// <summary>
/// Single-value node whose Kind comes from Module.s with a fixed number.
/// </summary>
public class ResourceText02:SingleValueNode{public ResourceText02(string value):base(value){Kind=Module.s<string>(-1280063155);}}
