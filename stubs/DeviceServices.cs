// Stand-ins for the phone service plugins (not rebuilt): the platform's game centre and sign-in, the cloud
// key store, native dialogs and web pages, screen mirroring and the device-to-device link. They print or
// keep what they are asked, so the host or a test can read it back; availability flags are the host's.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GameCenterLeaderboardTimeScope { Today, Week, AllTime }

public static class GameCenterBinding
{
	public static bool available, authenticated;
	public static int signInRequests;
	public static string shownLeaderboard;
	public static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
	public static readonly Dictionary<string, float> achievements = new Dictionary<string, float>();

	static GameCenterBinding()
	{
		EngineHost.resetting += () => { available = authenticated = false; signInRequests = 0; shownLeaderboard = null; scores.Clear(); achievements.Clear(); };
	}

	public static bool isGameCenterAvailable() { return available; }
	public static bool isPlayerAuthenticated() { return authenticated; }

	/// <summary>Asks the player to sign in; the answer is the host's to give.</summary>
	public static void authenticateLocalPlayer() { signInRequests++; }
	public static void reportScore(long score, string leaderboardId) { scores[leaderboardId] = score; }
	public static void reportAchievement(string achievementId, float percentComplete) { achievements[achievementId] = percentComplete; }
	public static void showLeaderboardWithTimeScopeAndLeaderboard(GameCenterLeaderboardTimeScope timeScope, string leaderboardId)
	{
		shownLeaderboard = leaderboardId;
	}
}

public static class iCloudBinding
{
	public static bool available;
	public static readonly Dictionary<string, object> store = new Dictionary<string, object>();

	static iCloudBinding()
	{
		EngineHost.resetting += () => { available = false; store.Clear(); };
	}

	public static bool isiCloudAvailable() { return available; }
	public static void setInt(int value, string key) { store[key] = value; }
	public static void setString(string value, string key) { store[key] = value; }
	/// <summary>
	/// Does nothing here, so values stay only in the local store; on the device this call syncs the
	/// key-value store with iCloud.
	/// </summary>
	public static void synchronize() { }
}

public static class EtceteraBinding
{
	public static bool activityViewUp;

	static EtceteraBinding()
	{
		EngineHost.resetting += () => activityViewUp = false;
	}

	public static void showActivityView() { activityViewUp = true; Debug.Log("[spinner up]"); }
	public static void hideActivityView() { activityViewUp = false; Debug.Log("[spinner down]"); }
	/// <summary>
	/// Ignores the launch and hour counts and shows no prompt, only logging the title; on the
	/// device a review prompt appears once those counts are reached.
	/// </summary>
	public static void askForReview(int launchesUntilPrompt, int hoursBetweenPrompts, string title, string message, string iTunesUrl)
	{
		Debug.Log("[review request] " + title);
	}
	public static void showWebPage(string url) { Debug.Log("[web page] " + url); }
}

public static class EtceteraAndroid
{
	public enum ScalingMode { None, AspectFit, AspectFill, Fill }

	public static void showProgressDialog(string title, string message) { Debug.Log("[progress] " + message); }
	public static void hideProgressDialog() { Debug.Log("[progress done]"); }
	/// <summary>
	/// Only logs the path; on the device the movie plays full screen with the given colour,
	/// controls and scaling.
	/// </summary>
	public static void playMovie(string pathOrUrl, uint bgColor, bool showControls, ScalingMode scalingMode, bool closeOnTouch)
	{
		Debug.Log("[movie] " + pathOrUrl);
	}
}

/// <summary>Screen-mirroring events; the host raises them when a screen is plugged in or out.</summary>
public static class EtceteraTwoManager
{
	public static event Action screenMirroringDidStartEvent;
	public static event Action screenMirroringDidStopEvent;

	static EtceteraTwoManager()
	{
		EngineHost.resetting += () => { screenMirroringDidStartEvent = null; screenMirroringDidStopEvent = null; };
	}

	public static void RaiseMirroringStarted() { if (screenMirroringDidStartEvent != null) screenMirroringDidStartEvent(); }
	public static void RaiseMirroringStopped() { if (screenMirroringDidStopEvent != null) screenMirroringDidStopEvent(); }
}

/// <summary>The link's events; the host or a test raises them as the other device would.</summary>
public static class GameKitManager
{
	public static event Action<string> peerConnected;
	public static event Action<string> peerDisconnected;
	public static event Action peerPickerCancelled;
	public static event Action<string> peerBecameAvailable;
	public static event Action<string> peerBecameUnavailable;
	public static event Action<string> receivedConnectionRequestFromPeer;
	public static event Action<string> peerConnectedForVoiceChat;
	public static event Action<string> peerDisconnectedFromVoiceChat;
	static readonly List<string> connected = new List<string>();

	static GameKitManager()
	{
		EngineHost.resetting += () =>
		{
			peerConnected = peerDisconnected = peerBecameAvailable = peerBecameUnavailable = null;
			receivedConnectionRequestFromPeer = peerConnectedForVoiceChat = peerDisconnectedFromVoiceChat = null;
			peerPickerCancelled = null;
			connected.Clear();
		};
	}

	public static bool isConnected() { return connected.Count > 0; }

	public static void RaiseConnectionRequest(string peerId)
	{
		if (receivedConnectionRequestFromPeer != null) receivedConnectionRequestFromPeer(peerId);
	}
	public static void RaisePeerConnected(string peerId)
	{
		connected.Add(peerId);
		if (peerConnected != null) peerConnected(peerId);
	}
	public static void RaisePeerDisconnected(string peerId)
	{
		connected.Remove(peerId);
		if (peerDisconnected != null) peerDisconnected(peerId);
	}
}

/// <summary>The link's calls. Each message sent is kept for the other device, played by the host or a
/// test, to deliver with SendMessage.</summary>
public static class GameKitBinding
{
	public class Message
	{
		public string[] peers;
		public string objectName, method, text;
	}

	public static string localPeerId = "host";
	public static string session;
	public static bool sessionAsServer;
	public static readonly List<string> accepted = new List<string>();
	public static readonly List<Message> sent = new List<Message>();

	static GameKitBinding()
	{
		EngineHost.resetting += () => { localPeerId = "host"; session = null; sessionAsServer = false; accepted.Clear(); sent.Clear(); };
	}

	public static string getPeerId() { return localPeerId; }
	public static void acceptConnectionFromPeer(string peerId) { accepted.Add(peerId); }
	public static void startSession(string sessionId, bool asServer) { session = sessionId; sessionAsServer = asServer; }
	public static void invalidateSession() { session = null; }

	public static void sendMessageToPeers(string[] peerIds, string objectName, string methodName, string param, bool reliably)
	{
		sent.Add(new Message { peers = peerIds, objectName = objectName, method = methodName, text = param });
	}
}
