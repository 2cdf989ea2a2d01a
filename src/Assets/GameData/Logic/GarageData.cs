/*
 * Holds the car configs offered in the garage, set once at construction.
 */
using UnityEngine;
using Crashers;


/// <summary>
/// Pure data
/// </summary>
public class GarageData
{
    public GarageData(CarConfig[] availableCars)
	{
        AvailableCars = availableCars;
	}

    public CarConfig[] AvailableCars { get; private set; }
}
