/// <summary>
/// The only single-value node here whose Kind comes from Module.o.
/// </summary>
public class ResourceText20:SingleValueNode{public ResourceText20(string value):base(value){Kind=Module.o<string>(660807623);}}
