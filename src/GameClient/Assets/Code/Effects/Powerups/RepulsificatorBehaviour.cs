using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RepulsificatorBehaviour : MonoBehaviour
{
    /// <summary>
    /// The PFX for the particle effect.
    /// </summary>
	[SerializeField] private ParticleSystem Particles;

    /// <summary>
    /// The attached ped layers.
    /// </summary>
    private List<int> PedIds;

    /// <summary>
    /// The index for pedIds.
    /// </summary>
    private int Index;

    /// <summary>
    /// The attached ped id.
    /// </summary>
    private int PedId;

    /// <summary>
    /// Enables the Repulsificator.
    /// </summary>
    /// <param name="index">The index for the ped assigned.</param>
    /// <param name="pedId">The ped id.</param>
    /// <param name="pedIds">The list of ped ids.</param>
    public void Enable(int index, int pedId, List<int> pedIds)
    {
        // pedIds is shared with the caller: slot index must already exist in the list, gets pedId
        // now, and is reset to -1 by Co_Check when the effect ends.
        this.PedId = pedId;
        this.PedIds = pedIds;
        this.Index = index;
        this.PedIds[this.Index] = this.PedId;

        // Activated before StartCoroutine, because Unity cannot start a coroutine on an inactive
        // object.
        this.gameObject.SetActive(true);
        StartCoroutine(this.Co_Check());
    }

    /// <summary>
    /// Coroutine that frees the slot again when the particle effect is no longer alive.
    /// </summary>
    /// <returns>A coroutine enumerator for processing.</returns>
    private IEnumerator Co_Check()
    {
		this.Particles.Play();

        while (this.Particles.IsAlive())
        {
            yield return new WaitForSeconds(0.1f);
        }

        this.PedIds[this.Index] = -1;

        this.gameObject.SetActive(false);
    }
}
