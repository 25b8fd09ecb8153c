// Module: a stand-in for the build's hidden string table, which is not part of this source.
// Each method returns a placeholder that names its key, "<unreadable-KEY>" (the way the first
// commit marks unreadable text; it holds no braces, so a hidden format string still formats),
// for string, and default for any other type. It decodes nothing.
public static class Module
{
    private static T Placeholder<T>(long key) => typeof(T) == typeof(string) ? (T)(object)("<unreadable-" + key + ">") : default;

    public static T o<T>(long key) => Placeholder<T>(key);
    public static T p<T>(long key) => Placeholder<T>(key);
    public static T q<T>(long key) => Placeholder<T>(key);
    public static T r<T>(long key) => Placeholder<T>(key);
    public static T s<T>(long key) => Placeholder<T>(key);
    public static T t<T>(long key) => Placeholder<T>(key);
    public static T u<T>(long key) => Placeholder<T>(key);
    public static T v<T>(long key) => Placeholder<T>(key);
    public static T bo<T>(long key) => Placeholder<T>(key);
    public static T bp<T>(long key) => Placeholder<T>(key);
    public static T bq<T>(long key) => Placeholder<T>(key);
    public static T Resolve<T>(long key) => Placeholder<T>(key);
    public static T ResolveOffset<T>(long key) => Placeholder<T>(key);
    public static T ResolveKeyed<T>(long key) => Placeholder<T>(key);
    public static T ResolveIndexed<T>(long key) => Placeholder<T>(key);
    public static T ResolveShifted<T>(long key) => Placeholder<T>(key);
    public static T ResolveValue<T>(long key) => Placeholder<T>(key);
    public static T ResolveMasked<T>(long key) => Placeholder<T>(key);
    public static T ResolveText<T>(long key) => Placeholder<T>(key);
    public static T ResolveCached<T>(long key) => Placeholder<T>(key);
    public static T ResolveIndex<T>(long key) => Placeholder<T>(key);
    public static T ResolveEntry<T>(long key) => Placeholder<T>(key);
    public static T LookupPrefix<T>(long key) => Placeholder<T>(key);
    public static T LookupUrl<T>(long key) => Placeholder<T>(key);
    public static T LookupBase<T>(long key) => Placeholder<T>(key);
    public static T LookupSeparator<T>(long key) => Placeholder<T>(key);
    public static T LookupText<T>(long key) => Placeholder<T>(key);
    public static T LookupValue<T>(long key) => Placeholder<T>(key);
    public static T LookupSuffix<T>(long key) => Placeholder<T>(key);
    public static T LookupString<T>(long key) => Placeholder<T>(key);
    public static T LookupInfix<T>(long key) => Placeholder<T>(key);
}
