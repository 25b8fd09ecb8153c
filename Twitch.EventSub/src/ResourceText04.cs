/// <summary>
/// Like ResourceText03: the value goes into one attribute, and Kind comes from Module.o.
/// </summary>
public class ResourceText04:NodeBase{public ResourceText04(string value){Kind=Module.o<string>(-1931444582);Attributes.Add(Module.q<string>(288145335),value);}}
