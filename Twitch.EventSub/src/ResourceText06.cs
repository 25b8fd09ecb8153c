/// <summary>
/// Single-value node; Kind is set from Module.q with a fixed number.
/// </summary>
public class ResourceText06:SingleValueNode{public ResourceText06(string value):base(value){Kind=Module.q<string>(1183264876);}}
