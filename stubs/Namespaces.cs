// Namespace-only placeholders for libraries that the sources import but never call (tweening, text mesh, an unknown utility package).
namespace DG.Tweening
{
}

namespace TMPro
{
}

namespace UtinyRipload
{
}
