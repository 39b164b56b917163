// Stand-ins for the namespaces LucidSightTools, LucidSight.SDK.Models and co.lujun.lmessage: src imports them and uses nothing from them.
// A namespace exists only with a type in it, hence one empty internal placeholder each.
namespace LucidSightTools { internal static class Placeholder { } }
namespace LucidSight.SDK.Models { internal static class Placeholder { } }
namespace co.lujun.lmessage { internal static class Placeholder { } }
