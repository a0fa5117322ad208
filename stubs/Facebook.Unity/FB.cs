// Headless stand-in for the Facebook SDK (Facebook.Unity): the game names its namespace only, and signs in through FacebookSocialPlatform.
namespace Facebook.Unity
{
    /// <summary>The SDK's entry point; nothing of it is called.</summary>
    public static class FB
    {
    }
}
