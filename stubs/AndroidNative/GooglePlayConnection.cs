// Stand-in for Stan's Assets' GooglePlayConnection: a local sign-in with no server, so connecting succeeds; only the members Norlavia uses.
using UnityEngine;

public class GooglePlayConnection : SA.Common.Pattern.Singleton<GooglePlayConnection>
{
	GPConnectionState state = GPConnectionState.STATE_DISCONNECTED;

	public static GPConnectionState State { get { return Instance.state; } }

	public void Connect()
	{
		state = GPConnectionState.STATE_CONNECTED;
		Debug.Log("Google Play: connected");
	}

	public void Disconnect()
	{
		state = GPConnectionState.STATE_DISCONNECTED;
		Debug.Log("Google Play: disconnected");
	}
}

public enum GPConnectionState
{
	STATE_DISCONNECTED,
	STATE_CONNECTED
}
