// Stand-in for the GameSparks server and SDK (Unity glue): the GameSparksUnity object. Once started, GameSparks is
// available; each frame it delivers the answers of the requests sent on earlier frames, after the network's round trip.
using GameSparks.Core;
using GameSparks.StandIn;
using UnityEngine;

public class GameSparksUnity : MonoBehaviour
{
	/// <summary>The one instance kept across scenes (set by the game's GameSparksLoader).</summary>
	public static GameSparksUnity Instance;

	void Awake() { DontDestroyOnLoad(gameObject); }

	void Start() { GS.SetAvailable(true); }

	void Update() { Server.Deliver(); }

	void OnDestroy()
	{
		if (Instance == this) Instance = null;
		GS.SetAvailable(false);
	}
}
