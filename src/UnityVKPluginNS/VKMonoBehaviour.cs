using UnityEngine;

namespace UnityVKPluginNS
{
    /// <summary>
    /// The SDK's component on its hidden GameObject; SDK classes that are no MonoBehaviour run
    /// their coroutines on it.
    /// </summary>
    public class VKMonoBehaviour : MonoBehaviour
    {
    }
}
