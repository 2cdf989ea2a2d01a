/*
 * Holds the list of InteractableData entries; UsedImplicitly keeps JetBrains code analysis from
 * reporting the class as unused.
 */
using JetBrains.Annotations;
using System.Collections.Generic;

namespace Crashers
{
    [UsedImplicitly]
    public class InteractableConfig
    {
        public List<InteractableData> Interactables;
    }
}
