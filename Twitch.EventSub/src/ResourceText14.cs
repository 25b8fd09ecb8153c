/// <summary>
/// Single-value node with Kind assigned from Module.p after the base constructor runs.
/// </summary>
public class ResourceText14:SingleValueNode{public ResourceText14(string value):base(value){Kind=Module.p<string>(798560303);}}
