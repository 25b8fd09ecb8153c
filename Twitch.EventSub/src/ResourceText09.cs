/// <summary>
/// Single-value node with its Kind fixed by a Module.r call.
/// </summary>
public class ResourceText09:SingleValueNode{public ResourceText09(string value):base(value){Kind=Module.r<string>(1844479195);}}
