// Stand-in for assets that the game's scripts name only in using lines (a tweening library, an ad network
// plug-in, the engine's purchasing and networking modules). An empty namespace exists only inside the
// compilation that declares it, so the game's project compiles this file (see src/Game.csproj).
namespace DG.Tweening { }
namespace FyberPlugin { }
namespace UnityEngine.Purchasing { }
namespace UnityEngine.Networking { }
