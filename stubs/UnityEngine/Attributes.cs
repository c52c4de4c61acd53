// Stand-in for the engine: the inspector attributes the scripts carry.
namespace UnityEngine
{
	public class HeaderAttribute : System.Attribute
	{
		public HeaderAttribute(string header) { }
	}

	public class HideInInspector : System.Attribute
	{
	}
}

// A namespace with no types is not written to the assembly, so one internal type keeps it visible.
namespace UnityEngine.Serialization
{
	internal static class NamespaceMarker
	{
	}
}
