/// <summary>
/// Single-value node with Kind assigned from Module.p after the base constructor runs.
/// </summary>
public class ResourceText15:SingleValueNode{public ResourceText15(string value):base(value){Kind=Module.p<string>(1355110157);}}
