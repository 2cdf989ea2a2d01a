using Xunit;

// The tests share the engine stand-in's static state (UnityEngine.StandIn.Player): they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
