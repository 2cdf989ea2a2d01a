/*
 * Ticks registered objects once per frame and once per fixed step, with one list for each.
 * Unregistering only queues the object in a matching garbage list. Each Tick or FixedTick first
 * removes the queued objects and then walks a copy of the list. So registering or unregistering
 * during a tick never changes the collection being iterated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Zenject;

namespace Crashers
{
    /// <summary>
    /// Handles updating the game world.
    /// </summary>
    public class UpdateManager : ITickable, IFixedTickable, IUpdateManager
    {
        List<ITickable> UpdateList = new List<ITickable>();
        List<IFixedTickable> FixedUpdateList = new List<IFixedTickable>();

        /// <summary>
        /// Removals wait here until the next tick starts, so an object unregistered in the middle
        /// of a pass is still ticked for the rest of that pass.
        /// </summary>
        List<ITickable> GarbageUpdateList = new List<ITickable>();
        List<IFixedTickable> GarbageFixedUpdateList = new List<IFixedTickable>();

        public void Tick()
        {
            foreach (ITickable garbage in GarbageUpdateList)
            {
                UpdateList.Remove(garbage);
            }
            GarbageUpdateList.Clear();

            // ToArray takes a snapshot, so an object registered during this pass is first ticked
            // on the next one.
            foreach (ITickable updateCandidate in UpdateList.ToArray())
            {
                updateCandidate.Tick();
            }
        }

        public void FixedTick()
        {
            foreach (IFixedTickable garbage in GarbageFixedUpdateList)
            {
                FixedUpdateList.Remove(garbage);
            }
            GarbageFixedUpdateList.Clear();

            foreach (IFixedTickable updateCandidate in FixedUpdateList.ToArray())
            {
                updateCandidate.FixedTick();
            }
        }

        public void RegisterUpdate(ITickable obj)
        {
            // An object that was unregistered but not yet purged is still in the list, so
            // registering it again before the next Tick throws.
            if (UpdateList.Contains(obj))
            {
                throw new Exception(String.Format("Object {0} is already registered in the Update list!", obj.ToString()));
            }
            UpdateList.Add(obj);
        }

        public void UnregisterUpdate(ITickable obj)
        {
            if (!UpdateList.Contains(obj))
            {
                throw new Exception(String.Format("Object {0} is not registered in the Update list!", obj.ToString()));
            }
            // Unregistering twice before a tick queues the object twice, and the second Remove
            // then finds nothing to remove.
            GarbageUpdateList.Add(obj);
        }

        public void RegisterFixedUpdate(IFixedTickable obj)
        {
            if (FixedUpdateList.Contains(obj))
            {
                throw new Exception(String.Format("Object {0} is already registered in the FixedUpdate list!", obj.ToString()));
            }
            FixedUpdateList.Add(obj);
        }

        public void UnregisterFixedUpdate(IFixedTickable obj)
        {
            if (!FixedUpdateList.Contains(obj))
            {
                throw new Exception(String.Format("Object {0} is not registered in the FixedUpdate list!", obj.ToString()));
            }
            GarbageFixedUpdateList.Add(obj);
        }
    }
}
