// The game's own namespaces that some files import; nothing is declared in them yet.
namespace Gameworks.Objects
{
}

namespace Code.BuyingSystem
{
}

namespace BattleRoyale.Cloud
{
}

namespace BattleRoyale.Extensions
{
}
