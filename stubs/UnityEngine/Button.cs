// Stand-in for the Unity engine, not Unity: the button that src/ calls, and in place of Unity's
// event system the click of a player.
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

        /// <summary>
        /// Stand-in only: a player's click. It reaches onClick only when the button is active in the
        /// hierarchy and interactable, and no CanvasGroup on it or above it turns off interactable
        /// or blocksRaycasts.
        /// </summary>
        public void Click()
        {
            if (!gameObject.activeInHierarchy || !interactable)
            {
                return;
            }
            for (Transform current = transform; current != null; current = current.parent)
            {
                CanvasGroup group = current.GetComponent<CanvasGroup>();
                if (group != null && (!group.interactable || !group.blocksRaycasts))
                {
                    return;
                }
            }
            onClick.Invoke();
        }
    }
}
