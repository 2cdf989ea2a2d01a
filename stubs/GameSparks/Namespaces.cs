// Stand-in for the GameSparks server and SDK: namespaces some of the game's files import without using any of their types
// (GameSparks.Api.Messages, GameSparks.RT, GameSparks.Includes). An internal marker makes each namespace exist.
namespace GameSparks.Api.Messages { internal static class NamespaceMarker { } }
namespace GameSparks.RT { internal static class NamespaceMarker { } }
namespace GameSparks.Includes { internal static class NamespaceMarker { } }
