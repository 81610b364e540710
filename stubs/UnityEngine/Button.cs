// Stand-in for the Unity engine, not Unity: the button that src/ calls.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// A button that calls onClick when it is clicked.
    /// </summary>
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();

        public bool interactable = true;
    }
}
