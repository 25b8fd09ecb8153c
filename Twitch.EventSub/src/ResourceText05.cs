/// <summary>
/// Single-value node whose Kind comes from Module.q; base keeps value.
/// </summary>
public class ResourceText05:SingleValueNode{public ResourceText05(string value):base(value){Kind=Module.q<string>(-189802608);}}
