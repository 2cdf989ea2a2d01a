using UnityEngine;
/// <summary>
/// Loads the Gamesparks Prefab instance in the first scene and makes sure that there is only one instance of the prefab existing
/// </summary>
public class GameSparksLoader : MonoBehaviour {

	[SerializeField]
	GameObject GamesparksPrefab;

	// Use this for initialization
	void Start () {
		//Is there already one instance of the GamesparksUnity class?
		if(GameSparksUnity.Instance == null) {
			//If not instantiate the prefab stored at the GamesparksPrefab to create an instance of GamesparksUnity
			InstantiateGamesparksPrefab();
		}
	}

	/// <summary>
	/// Instantiates the game sparks prefab.
	/// </summary>
	void InstantiateGamesparksPrefab()
	{
		// If the prefab lacks a GameSparksUnity component, Instance stays null and the next loader
		// instantiates another copy.
		GameSparksUnity.Instance = (Instantiate(GamesparksPrefab) as GameObject).GetComponent<GameSparksUnity>();
	}
}
