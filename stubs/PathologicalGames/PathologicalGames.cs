// Stand-in for the PathologicalGames namespace (only its using directive is in src/).
namespace PathologicalGames { internal static class Namespace { } }
