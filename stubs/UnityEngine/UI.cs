// Stand-in for the engine (see README): the UI parts that the scripts touch, kept as state, and the namespaces
// that src/ names in using lines.
namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Color color = Color.white;
	}

	public class Button : Behaviour
	{
		public bool interactable = true;
	}
}

namespace UnityEngine.Audio
{
	/// <summary>Only here so that the namespace exists.</summary>
	internal static class AudioNamespace
	{
	}
}

namespace UnityEngine.SceneManagement
{
	/// <summary>Only here so that the namespace exists.</summary>
	internal static class SceneManagementNamespace
	{
	}
}
