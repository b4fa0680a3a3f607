namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// Represents a participant in the common typed shared between server-to-server and peer-to-peer.
    /// This class represents a fully specified player.
    /// </summary>
    public class Player : PlayGamesUserProfile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GooglePlayGames.BasicApi.Multiplayer.Player"/> class.
        /// </summary>
        /// <param name="displayName">The Player's display name </param>
        /// <param name="playerId">The unique identifier of the Player.</param>
        /// <param name="avatarUrl">The URL for the Player's avatar.</param>
        internal Player(string displayName, string playerId, string avatarUrl)
            : base(displayName, playerId, avatarUrl)
        {
        }
    }
}
