using Xunit;

public class ChatClientTests
{
    [Fact]
    public void Fnv1aHashFollowsTheFnv1aSteps()
    {
        Assert.Equal(0u, Fnv1aHash.ComputeHash(null));
        Assert.Equal(2166136261u, Fnv1aHash.ComputeHash(""));
        Assert.Equal(unchecked((2166136261u ^ 'a') * 16777619u), Fnv1aHash.ComputeHash("a"));
    }
}
