// Stand-in for the Google Play Games plugin: the client configuration handed to PlayGamesPlatform.InitializeInstance.
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi {
    /// <summary>Called when an invitation to a room arrives; this stand-in has no invitation service, so it is never
    /// called.</summary>
    public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);

    public sealed class PlayGamesClientConfiguration {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        public class Builder {
            public Builder WithInvitationDelegate(InvitationReceivedDelegate invitationDelegate) {
                return this;
            }

            public PlayGamesClientConfiguration Build() {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}
