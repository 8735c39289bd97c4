// MultiplayerManager.cs imports debugMessages, Assets.Scripts.UI.Pages and Assets.Scripts.UI.Panels, whose
// types did not come with the scripts. A C# namespace exists only through a type declared in it, so each
// of them holds one empty internal marker class; the game uses no type from them.

namespace debugMessages
{
    internal static class NamespaceMarker { }
}

namespace Assets.Scripts.UI.Pages
{
    internal static class NamespaceMarker { }
}

namespace Assets.Scripts.UI.Panels
{
    internal static class NamespaceMarker { }
}
