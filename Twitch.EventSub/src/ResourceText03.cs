/// <summary>
/// Stores value as one attribute, with the key and Kind taken from Module.
/// </summary>
public class ResourceText03:NodeBase{public ResourceText03(string value){Kind=Module.q<string>(-1145698494);Attributes.Add(Module.r<string>(-798294078),value);}}
