// Stand-in for Google Play Games (0.9.x) PlayGamesClientConfiguration: the sign-in settings built with its Builder.
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public bool EnableSavedGames;

        public class Builder
        {
            bool mEnableSavedGames;

            public Builder EnableSavedGames()
            {
                mEnableSavedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                PlayGamesClientConfiguration config = new PlayGamesClientConfiguration();
                config.EnableSavedGames = mEnableSavedGames;
                return config;
            }
        }
    }
}
