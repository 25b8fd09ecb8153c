/// <summary>
/// Single-value node with Kind assigned from Module.q after the base constructor runs.
/// </summary>
public class ResourceText16:SingleValueNode{public ResourceText16(string value):base(value){Kind=Module.q<string>(913902732);}}
