// Headless stand-in for the Facebook SDK (Facebook.Unity): the game names its namespace only, and signs in through FacebookSocialPlatform.
namespace Facebook.Unity
{
    /// <summary>The SDK's entry point; nothing of it is called. A namespace with no type is not in the built library, so the game's using of Facebook.Unity needs one.</summary>
    public static class FB
    {
    }
}
