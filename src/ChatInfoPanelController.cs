using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DALDARIO.UI
{
    /// <summary>
    /// Schaltet zwischen Info-Ansicht (Contents) und Chat-Ansicht (ChatSequenceController.gameObject) um.
    /// Buttons (Info, X, Zurück) bleiben als globale Buttons unabhängig vom Panel erhalten.
    /// Der Chat wird automatisch pausiert, wenn die Info-Ansicht geöffnet wird.
    ///
    /// Einrichtung:
    /// - Erstelle mehrere PanelChatMapping Einträge für jedes Panel mit eigenen Chat-Controllern
    /// - Jeder Controller.gameObject wird als Chat-Content verwendet
    /// - Info kann aus mehreren UI-Elementen bestehen, die in infoContentRoots angegeben werden
    /// - Info-Button öffnet Info, Zurück-Button geht zurück zum Chat
    /// </summary>
    [AddComponentMenu("UI/Chat Info Panel Controller")]
    public class ChatInfoPanelController : MonoBehaviour
    {
        /// <summary>
        /// Verknüpft ein Panel mit seinen spezifischen Chat- und Info-Komponenten
        /// </summary>
        [System.Serializable]
        public class PanelChatMapping
        {
            [Header("Panel-Chat Zuordnung")]
            [Tooltip("Das Panel GameObject, das diesen Chat/Info enthält")]
            public GameObject panelRoot;

            [Tooltip("Der ChatSequenceController für dieses Panel. Dessen GameObject wird als Chat-Content verwendet.")]
            public ChatSequenceController chatSequenceController;

            [Header("Content Bereiche")]
            [Tooltip("Alle GameObjects, die die Info-Ansicht darstellen und beim Öffnen der Info-Ansicht angezeigt werden sollen.")]
            public List<GameObject> infoContentRoots = new List<GameObject>();
        }

        [Header("Globale Buttons (für alle Panels gleich)")]
        [SerializeField] private Button infoButton;
        [SerializeField] private Button closeButton;
        [SerializeField] private Button backButton;

        [Header("Panel-Chat Zuordnungen")]
        [SerializeField, Tooltip("Alle Panel-Chat-Kombinationen, die verwaltet werden sollen")]
        private List<PanelChatMapping> panelMappings = new List<PanelChatMapping>();

        [Header("Anzeige-Modus")]
        [Tooltip("Wie die Sichtbarkeit geschaltet wird. CanvasGroup empfiehlt sich, um den Chat-Zustand nicht zu verlieren.")]
        [SerializeField] private HideMode hideMode = HideMode.CanvasGroup;
        /// <summary>
        /// Only applies in CanvasGroup mode.
        /// </summary>
        [Tooltip("Falls CanvasGroup genutzt wird: fehlende CanvasGroups automatisch hinzufügen.")]
        [SerializeField] private bool addCanvasGroupIfMissing = true;

        [Header("Chat-Steuerung")]
        [SerializeField, Tooltip("Soll der Chat automatisch pausiert werden, wenn das Info-Panel geöffnet wird?")]
        private bool pauseChatOnInfoOpen = true;
        
        [Header("Initialisierung")]
        [SerializeField, Tooltip("Falls aktiv, wird beim Start sicher der Chat-Modus hergestellt (Info verborgen, Chat sichtbar, X an, Zurück aus).")]
        private bool initializeOnStart = true;

        /// <summary>
        /// Aktuelle Info-Panel-Chat-Mapping für das aktive Panel
        /// </summary>
        private PanelChatMapping currentActiveMapping = null;
        
        /// <summary>
        /// Status: Info-Panel geöffnet?
        /// </summary>
        public bool IsInfoOpen { get; private set; } = false;
        
        /// <summary>
        /// Status: War der Chat vor dem Info-Panel-Öffnen aktiv?
        /// </summary>
        private bool wasChatRunningBeforeInfo = false;

        private void Awake()
        {
            if (infoButton != null)
                infoButton.onClick.AddListener(ShowInfo);
            if (backButton != null)
            {
                // RemoveAllListeners also drops any listeners set up in the Inspector, so this
                // button only ever calls BackToChat; the info button keeps its other listeners.
                backButton.onClick.RemoveAllListeners();
                backButton.onClick.AddListener(BackToChat);
            }
        }

        private void Start()
        {
            if (initializeOnStart)
                SetChatModeForAll(); // Standardzustand für alle Panels: Chat sichtbar, Info verborgen, X an, Zurück aus
        }

        private void OnDestroy()
        {
            if (infoButton != null)
                infoButton.onClick.RemoveListener(ShowInfo);
            if (backButton != null)
                backButton.onClick.RemoveListener(BackToChat);
        }

        /// <summary>
        /// Findet das aktuell aktive Panel und dessen Chat-Mapping
        /// </summary>
        private PanelChatMapping GetActiveMapping()
        {
            foreach (var mapping in panelMappings)
            {
                // The first matching entry in list order wins, so when several panels are visible
                // at once the order of panelMappings decides which chat is paused.
                if (mapping.panelRoot != null && mapping.panelRoot.activeInHierarchy)
                {
                    // Falls CanvasGroup genutzt wird: Prüfe auch das CanvasGroup-Alpha
                    if (hideMode == HideMode.CanvasGroup)
                    {
                        var cg = mapping.panelRoot.GetComponent<CanvasGroup>();
                        // In CanvasGroup mode a panel hidden by alpha 0 stays active in the
                        // hierarchy, so alpha is the only sign that it is hidden; a panel without
                        // a CanvasGroup counts as visible.
                        if (cg != null && cg.alpha > 0f)
                            return mapping;
                        // Falls CanvasGroup vorhanden ist aber alpha 0, zähle es nicht als aktiv
                        if (cg == null)  // Kein CanvasGroup vorhanden → prüfe auf aktiv in der Hierarchie
                            return mapping;
                    }
                    else
                    {
                        // SetActive-Modus: Das Panel muss aktiv sein
                        return mapping;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Info-Ansicht anzeigen; Chat-Content ausblenden; nur Info-Buttons zeigen.
        /// </summary>
        public void ShowInfo()
        {
            // A second ShowInfo while Info is open would overwrite wasChatRunningBeforeInfo with
            // false, since the chat is already stopped, and the chat would then not resume on
            // back.
            if (IsInfoOpen)
                return;

            currentActiveMapping = GetActiveMapping();
            // No panel is visible, so the flags and buttons stay untouched and the view remains in
            // chat mode.
            if (currentActiveMapping == null)
            {
                Debug.LogWarning("ChatInfoPanelController: Kein aktives Panel gefunden. Info kann nicht angezeigt werden.", this);
                return; // kein aktives Panel gefunden
            }

            // Chat-Status speichern und pausieren falls konfiguriert
            if (pauseChatOnInfoOpen && currentActiveMapping.chatSequenceController != null)
            {
                // Only the running state at the moment Info opens is remembered; if the chat was
                // already stopped, BackToChat leaves it stopped instead of starting it.
                wasChatRunningBeforeInfo = currentActiveMapping.chatSequenceController.IsRunning;
                if (wasChatRunningBeforeInfo)
                {
                    currentActiveMapping.chatSequenceController.StopSequence();
                    Debug.Log("Chat pausiert für Info-Panel");
                }
            }

            // Chat-Content ausblenden
            if (currentActiveMapping.chatSequenceController != null)
                ToggleObject(currentActiveMapping.chatSequenceController.gameObject, false);

            // Info-Contents einblenden
            ToggleList(currentActiveMapping.infoContentRoots, true);

            // Buttons: Close aus, Zurück an, Info aus (aber nur wenn eine gültige Mapping existiert)
            ToggleButtons(false, true, false);
            IsInfoOpen = true;
        }

        /// <summary>
        /// Zurück zur Chat-Ansicht; Info ausblenden; Buttons normalisieren.
        /// </summary>
        public void BackToChat()
        {
            // Without a stored mapping there is nothing to restore; this also keeps a back click
            // that arrives before any ShowInfo from changing buttons.
            if (!IsInfoOpen || currentActiveMapping == null)
                return;

            // Chat fortsetzen falls war aktiv
            if (pauseChatOnInfoOpen && currentActiveMapping.chatSequenceController != null && wasChatRunningBeforeInfo)
            {
                currentActiveMapping.chatSequenceController.StartSequence();
                Debug.Log("Chat fortgesetzt nach Info-Panel");
            }

            // SetChatMode also clears wasChatRunningBeforeInfo and IsInfoOpen, so the resume check
            // above must run first; currentActiveMapping is kept, so the next ShowInfo looks the
            // panel up again.
            SetChatMode(currentActiveMapping);
        }

        /// <summary>
        /// Sicht: Alle Chat-Contents einblenden, alle Info-Contents ausblenden, Buttons normalisieren.
        /// </summary>
        public void SetChatModeForAll()
        {
            // Für alle Panels: Chat sichtbar, Info unsichtbar setzen
            foreach (var mapping in panelMappings)
            {
                // Each call sets the shared buttons again, so after the loop they end up in chat
                // state even when the list is empty or holds null entries.
                SetChatMode(mapping);
            }
            IsInfoOpen = false;
            // The reset happens after the loop, so no earlier mapping survives, even with an empty
            // list.
            currentActiveMapping = null;
            wasChatRunningBeforeInfo = false;
        }
        
        /// <summary>
        /// Sichtbarkeit für ein spezifisches Panel-Mapping setzen: Info aus, Chat an.
        /// </summary>
        private void SetChatMode(PanelChatMapping mapping)
        {
            if (mapping == null)
                return;

            // Alle Info-Contents dieses Panels ausblenden
            ToggleList(mapping.infoContentRoots, false);

            // Chat-Content dieses Panels einblenden
            if (mapping.chatSequenceController != null)
                ToggleObject(mapping.chatSequenceController.gameObject, true);

            // Buttons: Close an, Zurück aus, Info an
            ToggleButtons(true, false, true);
            // Also resets the state when only a single panel is restored, which keeps the buttons
            // and IsInfoOpen consistent with each other.
            IsInfoOpen = false;
            wasChatRunningBeforeInfo = false;
        }

        /// <summary>
        /// Mehrere Root-GameObjects gleichzeitig sichtbar schalten
        /// </summary>
        private void ToggleList(List<GameObject> roots, bool show)
        {
            if (roots == null) return;
            
            for (int i = 0; i < roots.Count; i++)
            {
                var go = roots[i];
                if (go == null) continue;
                
                if (hideMode == HideMode.SetActive)
                {
                    if (go.activeSelf != show)
                        go.SetActive(show);
                    continue;
                }

                // CanvasGroup-Modus
                var cg = go.GetComponent<CanvasGroup>();
                // With addCanvasGroupIfMissing off and no CanvasGroup present, the object falls
                // back to SetActive, so both modes can be mixed within one list.
                if (cg == null && addCanvasGroupIfMissing)
                    cg = go.AddComponent<CanvasGroup>();

                if (cg != null)
                {
                    // Alpha alone would still catch clicks; turning off interactable and
                    // blocksRaycasts stops a hidden view from taking input over the one shown.
                    cg.alpha = show ? 1f : 0f;
                    cg.interactable = show;
                    cg.blocksRaycasts = show;
                }
                else
                {
                    // CanvasGroup fehlt; zur Not SetActive nutzen
                    if (go.activeSelf != show)
                        go.SetActive(show);
                }
            }
        }

        /// <summary>
        /// Einzelnes GameObject sichtbar schalten
        /// </summary>
        private void ToggleObject(GameObject go, bool show)
        {
            if (go == null) return;

            if (hideMode == HideMode.SetActive)
            {
                if (go.activeSelf != show)
                    go.SetActive(show);
                return;
            }

            // CanvasGroup-Modus
            var cg = go.GetComponent<CanvasGroup>();
            // Adding the group on first use means a later GetActiveMapping will find it and judge
            // visibility by its alpha.
            if (cg == null && addCanvasGroupIfMissing)
                cg = go.AddComponent<CanvasGroup>();

            if (cg != null)
            {
                cg.alpha = show ? 1f : 0f;
                cg.interactable = show;
                cg.blocksRaycasts = show;
            }
            else
            {
                if (go.activeSelf != show)
                    go.SetActive(show);
            }
        }

        /// <summary>
        /// Globale Buttons normalisieren
        /// </summary>
        private void ToggleButtons(bool showClose, bool showBack, bool showInfo)
        {
            // The null-conditional passes null for a button that is not assigned, and ToggleObject
            // then returns at once.
            ToggleObject(closeButton?.gameObject, showClose);
            ToggleObject(backButton?.gameObject, showBack);
            ToggleObject(infoButton?.gameObject, showInfo);
        }

        /// <summary>
        /// Öffentliche Methode: Chat manuell pausieren
        /// </summary>
        public void PauseChat()
        {
            var activeMapping = GetActiveMapping();
            if (activeMapping?.chatSequenceController != null && activeMapping.chatSequenceController.IsRunning)
            {
                activeMapping.chatSequenceController.StopSequence();
                Debug.Log("Chat manuell pausiert");
            }
        }

        /// <summary>
        /// Öffentliche Methode: Chat manuell fortsetzen
        /// </summary>
        public void ResumeChat()
        {
            // StartSequence is called even when the chat is already running; any guard against a
            // double start is left to the controller.
            var activeMapping = GetActiveMapping();
            if (activeMapping?.chatSequenceController != null)
            {
                activeMapping.chatSequenceController.StartSequence();
                Debug.Log("Chat manuell fortgesetzt");
            }
        }

        /// <summary>
        /// Öffentliche Methode: Chat für spezifisches Panel pausieren
        /// </summary>
        public void PauseChatForPanel(GameObject panelRoot)
        {
            var mapping = GetMappingForPanel(panelRoot);
            if (mapping?.chatSequenceController != null && mapping.chatSequenceController.IsRunning)
            {
                mapping.chatSequenceController.StopSequence();
                // A null panelRoot matches an entry without panel root, so the name is read
                // null-safe.
                Debug.Log($"Chat für Panel {panelRoot?.name} manuell pausiert");
            }
        }

        /// <summary>
        /// Öffentliche Methode: Chat für spezifisches Panel fortsetzen
        /// </summary>
        public void ResumeChatForPanel(GameObject panelRoot)
        {
            var mapping = GetMappingForPanel(panelRoot);
            if (mapping?.chatSequenceController != null)
            {
                mapping.chatSequenceController.StartSequence();
                Debug.Log($"Chat für Panel {panelRoot?.name} manuell fortgesetzt");
            }
        }

        /// <summary>
        /// Hilfsfunktion: Mapping für spezifisches Panel-GameObject finden
        /// </summary>
        private PanelChatMapping GetMappingForPanel(GameObject panelRoot)
        {
            // A null argument matches the first entry whose panelRoot is unassigned; with
            // duplicate roots, only the first entry is used.
            return panelMappings.Find(mapping => mapping.panelRoot == panelRoot);
        }

        /// <summary>
        /// CanvasGroup hides without deactivating, so the chat controller's objects stay active;
        /// SetActive turns the whole GameObject off.
        /// </summary>
        public enum HideMode { CanvasGroup, SetActive }
    }
}
