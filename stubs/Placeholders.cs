// Stand-in for the unavailable libraries whose namespaces SageVELNENIXAPI only imports and uses nothing from:
// MControls, Sage.VELNENIX.Foundation, .FoundationGlobals, .SMBDBHandle, .SMBME, .Database and .ApplicationTelemetry.
// An empty class makes each namespace exist.
namespace MControls
{
  internal static class Placeholder
  {
  }
}

namespace Sage.VELNENIX.Foundation
{
  internal static class Placeholder
  {
  }
}

namespace Sage.VELNENIX.FoundationGlobals
{
  internal static class Placeholder
  {
  }
}

namespace Sage.VELNENIX.SMBDBHandle
{
  internal static class Placeholder
  {
  }
}

namespace Sage.VELNENIX.SMBME
{
  internal static class Placeholder
  {
  }
}

namespace Sage.VELNENIX.Database
{
  internal static class Placeholder
  {
  }
}

namespace Sage.VELNENIX.ApplicationTelemetry
{
  internal static class Placeholder
  {
  }
}
