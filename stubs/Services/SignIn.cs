// Stands in for Amazon Cognito sign-in (the cloud identity the game signs its player in with), a plain stand-in:
// no identity service is reached here. This machine's player is the one the setting ARMORBLITZ_PLAYER names
// (an e-mail address, default player@localhost); signing in gives that identity at once.
using System;

public static class CognitoSignIn
{
    public const string PlayerSetting = "ARMORBLITZ_PLAYER";
    public const string DefaultPlayer = "player@localhost";

    public struct Identity
    {
        public string email;    // the identity the game server knows the player by (UserData.userEmail)
        public string userName; // the name shown to the player and to friends: the address up to its '@'
    }

    public static Identity SignIn()
    {
        string email = Environment.GetEnvironmentVariable(PlayerSetting);
        if (string.IsNullOrWhiteSpace(email))
            email = DefaultPlayer;
        email = email.Trim();

        int at = email.IndexOf('@');
        return new Identity { email = email, userName = at > 0 ? email.Substring(0, at) : email };
    }
}
