/// <summary>
/// Single-value node with Kind assigned from Module.r after the base constructor runs.
/// </summary>
public class ResourceText17:SingleValueNode{public ResourceText17(string value):base(value){Kind=Module.r<string>(597065509);}}
