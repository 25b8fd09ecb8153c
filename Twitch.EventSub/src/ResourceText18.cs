/// <summary>
/// Single-value node with Kind assigned from Module.q after the base constructor runs.
/// </summary>
public class ResourceText18:SingleValueNode{public ResourceText18(string value):base(value){Kind=Module.q<string>(-1132570112);}}
