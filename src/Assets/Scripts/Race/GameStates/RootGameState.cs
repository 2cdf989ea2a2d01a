/*
 * Outermost state that hosts the nested machine of GameStateId states. Its own Load and Enter
 * finish at once; the rest of its lifecycle comes from the base class.
 */
using UnityEngine;
using Zenject;

namespace Crashers.GameStates
{
    public class RootGameState : GameStateWithNestedGSM<RootStateId, GameStateId>
    {
        private const string LOADER_ID = "{RootGameState}";

        public RootGameState(IGameStateMachine<GameStateId> outerGSM) 
            : base(RootStateId.Root, LOADER_ID, outerGSM)
        {
            
        }

        public override Foundation.Task Load()
        {
            return Foundation.Task.EmptyTask;
        }

        public override Foundation.Task Enter(RootStateId oldStateId)
        {
            return Foundation.Task.EmptyTask;
        }
    }
}
