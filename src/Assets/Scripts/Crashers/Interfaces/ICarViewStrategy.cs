/*
 * Car view behaviour for one strategy id, with activation, per-frame update, and Unity collision
 * and trigger callbacks.
 */
using UnityEngine;

namespace Crashers
{
	public interface ICarViewStrategy
	{
		CarStrategyId Id { get; }

		void Activate();

		void Update(float deltaTime);

		void Deactivate();


		// Collision Events
		void OnCollisionEnter(Collision collision);

		void OnTriggerEnter(Collider collider);
	}
}
