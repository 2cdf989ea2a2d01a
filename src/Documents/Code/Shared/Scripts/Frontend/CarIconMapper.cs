/*
 * Maps car ids to a pair of sprites, normal and locked, using two parallel serialized lists. The
 * lists are turned into a dictionary on the first lookup. An unknown id is logged and answered
 * with defaultSprite.
 */
using System.Collections.Generic;
using Happy.Feedback_;
using UnityEngine;

public class CarIconMapper : MonoBehaviour
{
    [System.Serializable]
    public class CarNavBarSprites
    {
        public Sprite sprite;
        public Sprite lockedSprite;
    }

    public List<string> carIds;
    public List<CarNavBarSprites> sprites;
    public CarNavBarSprites defaultSprite;

    /// <summary>
    /// Built once, on first access; later edits to carIds or sprites are not reflected after that.
    /// </summary>
    private Dictionary<string, CarNavBarSprites> _MappedSprites;

    private Dictionary<string, CarNavBarSprites> MappedSprites
    {
        get
        {
            if (_MappedSprites == null)
            {
                InitializeDictionary();
            }
            return _MappedSprites;
        }
    }

    public CarNavBarSprites GetSpritesForCar(string carId)
    {
        if (MappedSprites.ContainsKey(carId))
        {
            return MappedSprites[carId];
        }
        else
        {
            Feedback.Log("CarIconMapper", "Icon for car '" + carId + "' not found,");
            return defaultSprite;
        }
    }

    private void InitializeDictionary()
    {
        // carIds[i] is paired with sprites[i], so sprites needs at least as many entries as
        // carIds, and a repeated id makes Dictionary.Add throw.
        _MappedSprites = new Dictionary<string, CarNavBarSprites>(carIds.Count);
        for (int i = 0; i < carIds.Count; i++)
        {
            _MappedSprites.Add(carIds[i], sprites[i]);
        }
    }
}
