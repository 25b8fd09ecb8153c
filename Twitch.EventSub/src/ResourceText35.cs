/// <summary>
/// Single-value node whose Kind is set after the base has stored value.
/// </summary>
public class ResourceText35:SingleValueNode{public ResourceText35(string value):base(value){Kind=Module.s<string>(494687352);}}
