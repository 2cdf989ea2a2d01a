/*
 * At Start, spawns pedestrianMaxCount pedestrians from randomly picked templates, scattered along
 * Z and turned 180 degrees about Y.
 */
using UnityEngine;

public class PedestrianSpawner : MonoBehaviour {

    public Pedestrian[] pedestrianTemplates;
    public int pedestrianMaxCount = 20;
    public float zPositionMin = -700,
    zPositionMax, xPositionVariation = 2f;
    int pedestrianToSpawn;

	// Use this for initialization
	void Awake ()
    {
                
    }  


        // Use this for initialization
    void Start ()
    {
        for (int i = 0; i < pedestrianMaxCount; i++)
        {
            // X is centred on -3.5, so the default variation of 2 gives [-5.5, -1.5]. Z runs from
            // zPositionMin up to zPositionMax, which is 0 unless it is set in the inspector.
            Vector3 _pedestrianSpawnPosition = new Vector3(Random.Range(-xPositionVariation, xPositionVariation) - 3.5f,
            0, Random.Range(zPositionMin, zPositionMax));
            pedestrianToSpawn = Random.Range(0, pedestrianTemplates.Length);

            Instantiate(pedestrianTemplates[pedestrianToSpawn], _pedestrianSpawnPosition, Quaternion.Euler(0, 180, 0));
        }
    }
	
	
}
