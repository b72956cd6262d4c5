// Stand-in for Google Play Games (0.9.x) DataSource: where a saved game is read from.
namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork
    }
}
