using System.Collections.Generic;
using UnityEngine;

namespace DALDARIO.UI
{
    /// <summary>
    /// Verknüpft Panels mit zwei Ansichten (DefaultChild und SecondChild) und schaltet zwischen ihnen um.
    /// Die statischen Methoden wirken auf die Bindings aller PanelBinder in der Szene; ein Panel,
    /// das kein Binding nennt, bleibt unverändert.
    /// </summary>
    public class PanelBinder : MonoBehaviour
    {
        /// <summary>
        /// Welche der beiden Ansichten eines Panels angezeigt wird.
        /// </summary>
        public enum PanelChildView
        {
            Default,
            Second
        }

        /// <summary>
        /// Verknüpft ein Panel-Root mit seinem DefaultChild und SecondChild.
        /// </summary>
        [System.Serializable]
        public class PanelBinding
        {
            [Tooltip("Das Panel GameObject, dessen Ansichten umgeschaltet werden.")]
            public GameObject panelRoot;

            [Tooltip("Die Standard-Ansicht des Panels.")]
            public GameObject defaultChild;

            [Tooltip("Die zweite Ansicht des Panels, z.B. nach Abschluss des Chats.")]
            public GameObject secondChild;
        }

        [Header("Panel-Zuordnungen")]
        [Tooltip("Alle Panels mit ihrem DefaultChild und SecondChild.")]
        public List<PanelBinding> Bindings = new List<PanelBinding>();

        // Alle PanelBinder der Szene, damit die statischen Methoden ihre Bindings erreichen
        private static readonly List<PanelBinder> _binders = new List<PanelBinder>();

        private void Awake()
        {
            _binders.Add(this);
        }

        private void OnDestroy()
        {
            _binders.Remove(this);
        }

        /// <summary>
        /// Zeigt das DefaultChild des Panels an und blendet das SecondChild aus.
        /// </summary>
        public static void ResetPanelToDefault(GameObject panelRoot)
        {
            SetPanelChildView(panelRoot, PanelChildView.Default);
        }

        /// <summary>
        /// Zeigt in jedem Binding dieses Panel-Roots die gewählte Ansicht an und blendet die andere aus.
        /// </summary>
        public static void SetPanelChildView(GameObject panelRoot, PanelChildView view)
        {
            // A copy, since showing a view may wake another PanelBinder that joins the list.
            foreach (PanelBinder binder in _binders.ToArray())
            {
                foreach (PanelBinding binding in binder.Bindings)
                {
                    if (binding.panelRoot == panelRoot)
                    {
                        SetChildActive(binding.defaultChild, view == PanelChildView.Default);
                        SetChildActive(binding.secondChild, view == PanelChildView.Second);
                    }
                }
            }
        }

        private static void SetChildActive(GameObject child, bool active)
        {
            if (child != null && child.activeSelf != active)
            {
                child.SetActive(active);
            }
        }
    }
}
