using UnityEngine;
using UnityEngine.UI;

namespace DALDARIO.UI
{
    /// <summary>
    /// Steuert das Chat-Panel und seine Aktivierung/Deaktivierung.
    /// Startet den Chat mit einem Button und zeigt die Chat-Nachrichten mit dem ChatSequenceController an.
    /// </summary>
    public class ChatPanelController : MonoBehaviour
    {
        [Header("UI Elements")]
        [Tooltip("Der Button, der gedrückt werden soll, um den Chat zu starten.")]
        public Button chatButton;

        [Header("Chat System")]
        [Tooltip("Das GameObject, welches den ChatSequenceController und die Chat-Nachrichten als Children enthält.")]
        public GameObject chatSequenceObject;

        [Header("Panel Management (Optional)")]
        [Tooltip("Soll ein Panel-Wechsel stattfinden? Wenn aktiviert, wird das aktuelle Panel deaktiviert und das Agent Chat Panel aktiviert.")]
        public bool enablePanelSwitching = false;
        
        [Tooltip("Das ursprüngliche Panel, welches deaktiviert werden soll, wenn der Chat geöffnet wird (nur wenn Panel-Switching aktiviert ist).")]
        public GameObject originalPanel;
        
        [Tooltip("Der Schließ-Button im Agent Chat Panel (nur wenn Panel-Switching aktiviert ist).")]
        public Button closeChatButton;
        
        [Tooltip("Liste von GameObjects, die beim Öffnen des Chats aktiviert werden sollen (z.B. Hintergrund, Headline, Buttons).")]
        public System.Collections.Generic.List<GameObject> objectsToActivateOnChatOpen = new System.Collections.Generic.List<GameObject>();

        [Header("Optionale Einstellungen")]
        [Tooltip("Soll der Button deaktiviert werden, nachdem der Chat gestartet wurde?")]
        public bool disableButtonAfterStart = true;

        [Tooltip("Soll der Chat automatisch nach einer bestimmten Zeit wieder deaktiviert werden?")]
        public bool autoHideChatAfterSequence = false;

        [Tooltip("Zeit in Sekunden, nach der der Chat automatisch ausgeblendet wird (nur wenn autoHideChatAfterSequence aktiviert ist).")]
        public float autoHideDelay = 5f;

        // Interne Referenzen
        private ChatSequenceController _chatSequenceController;
        private bool _chatIsOpen = false;
        private Coroutine _autoHideCoroutine;

        // Globale Statisische Variable: Trackt ob irgendein Chat aktiv ist
        public static bool IsAnyChatActive { get; private set; } = false;

        void Awake()
        {
            // Hole die ChatSequenceController-Komponente vom Child-Object oder von hier
            if (chatSequenceObject != null)
            {
                // The controller must be on chatSequenceObject itself; children are not searched.
                _chatSequenceController = chatSequenceObject.GetComponent<ChatSequenceController>();
                if (_chatSequenceController == null)
                {
                    Debug.LogError($"ChatPanelController: Das zugewiesene chatSequenceObject '{chatSequenceObject.name}' hat keinen ChatSequenceController!", this);
                }
            }
        }

        void Start()
        {
            // Registriere den Button-Click-Listener
            if (chatButton != null)
            {
                chatButton.onClick.AddListener(OnChatButtonClicked);
            }
            else
            {
                Debug.LogError("ChatPanelController: Kein Button zugewiesen!", this);
            }

            // Registriere den Close-Button-Listener falls aktiviert
            if (enablePanelSwitching && closeChatButton != null)
            {
                closeChatButton.onClick.AddListener(OnCloseChatButtonClicked);
            }

            // Verstecke das ChatSequence-Objekt initial
            if (chatSequenceObject != null)
            {
                // Hidden here in Start rather than Awake so the sequence controller has already
                // run its own Awake while active.
                chatSequenceObject.SetActive(false);
            }

            // Initialisiere die Panels basierend auf der Einstellung
            if (enablePanelSwitching)
            {
                InitializePanelsForSwitching();
            }
        }

        void OnDestroy()
        {
            // Bereinige Listener
            if (chatButton != null)
            {
                chatButton.onClick.RemoveListener(OnChatButtonClicked);
            }
            
            if (enablePanelSwitching && closeChatButton != null)
            {
                closeChatButton.onClick.RemoveListener(OnCloseChatButtonClicked);
            }
        }

        /// <summary>
        /// Initialisiert Panels für Panel-Switching: Original Panel aktiv, Chat Panel inaktiv.
        /// </summary>
        private void InitializePanelsForSwitching()
        {
            // Guard repeats the caller's check so the method stays harmless if called from
            // elsewhere.
            if (!enablePanelSwitching) return;

            if (originalPanel != null)
            {
                originalPanel.SetActive(true);
            }

            // Deaktiviere alle weiteren Objekte initial
            SetObjectsInListActive(false);
            _chatIsOpen = false;
        }

        /// <summary>
        /// Aktiviert/Deaktiviert alle GameObjects in der objectsToActivateOnChatOpen Liste.
        /// </summary>
        private void SetObjectsInListActive(bool active)
        {
            if (objectsToActivateOnChatOpen != null)
            {
                foreach (GameObject obj in objectsToActivateOnChatOpen)
                {
                    if (obj != null)
                    {
                        obj.SetActive(active);
                    }
                }
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn der Chat-Button gedrückt wird.
        /// Startet die Chat-Sequenz.
        /// </summary>
        private void OnChatButtonClicked()
        {
            StartChatSequence();
        }

        /// <summary>
        /// Wird aufgerufen, wenn der Close-Button gedrückt wird.
        /// Schließt den Chat.
        /// </summary>
        private void OnCloseChatButtonClicked()
        {
            CloseChatSequence();
        }

        /// <summary>
        /// Startet die Chat-Sequenz und aktiviert relevante Panels.
        /// Kann auch direkt aufgerufen werden (für URL-Schema Integration).
        /// </summary>
        public void StartChatSequence()
        {
            if (chatSequenceObject == null)
            {
                Debug.LogError("ChatPanelController: Kein chatSequenceObject zugewiesen!", this);
                return;
            }

            if (_chatSequenceController == null)
            {
                Debug.LogError("ChatPanelController: ChatSequenceController nicht gefunden!", this);
                return;
            }

            // Panel-Switching logic wenn aktiviert
            if (enablePanelSwitching)
            {
                // The double-open guard only applies with panel switching; otherwise repeated
                // starts re-run the steps below, which restart the auto-hide wait.
                if (_chatIsOpen)
                {
                    Debug.LogWarning("ChatPanelController: Chat ist bereits geöffnet!");
                    return;
                }

                // Deaktiviere das Original Panel
                if (originalPanel != null)
                {
                    originalPanel.SetActive(false);
                }

                // Aktiviere die konfigurierten Objekte
                SetObjectsInListActive(true);
            }

            _chatIsOpen = true;

            // Aktiviere das Chat-Sequence-Objekt
            chatSequenceObject.SetActive(true);

            // Trackt globales Chat-Setzen
            IsAnyChatActive = true;

            // Deaktiviere den Start-Button, falls gewünscht
            if (disableButtonAfterStart && chatButton != null)
            {
                chatButton.interactable = false;
            }

            // Automatisch ausblenden nach einer bestimmten Zeit
            if (autoHideChatAfterSequence)
            {
                // A new start replaces the wait of an earlier one and a close stops it, so an
                // earlier wait never closes a chat opened later.
                if (_autoHideCoroutine != null)
                {
                    StopCoroutine(_autoHideCoroutine);
                }
                _autoHideCoroutine = StartCoroutine(AutoHideChatCoroutine());
            }

            Debug.Log("Chat-Sequenz gestartet!");
        }

        /// <summary>
        /// Schließt den Chat und stellt auf das Original-Panel um (falls Panel-Switching aktiviert).
        /// </summary>
        public void CloseChatSequence()
        {
            // The guard only applies with panel switching; without it closing is always carried
            // out.
            if (enablePanelSwitching && !_chatIsOpen)
            {
                Debug.LogWarning("ChatPanelController: Chat ist bereits geschlossen!");
                return;
            }

            // Stoppe das noch wartende automatische Ausblenden
            if (_autoHideCoroutine != null)
            {
                StopCoroutine(_autoHideCoroutine);
                _autoHideCoroutine = null;
            }

            // Deaktiviere das Chat-Sequence-Objekt
            if (chatSequenceObject != null)
            {
                chatSequenceObject.SetActive(false);
            }

            // Globales Chat-Tracking zurücksetzen
            IsAnyChatActive = false;

            // Panel-Switching logic wenn aktiviert
            if (enablePanelSwitching)
            {
                // Deaktiviere alle konfigurierten Objekte
                SetObjectsInListActive(false);

                // Aktiviere das Original Panel
                if (originalPanel != null)
                {
                    originalPanel.SetActive(true);
                }
            }

            _chatIsOpen = false;

            // Reaktiviere den Start-Button
            if (chatButton != null)
            {
                // The start button is re-enabled on every close, even when disableButtonAfterStart
                // is off and it was never disabled.
                chatButton.interactable = true;
            }

            Debug.Log("Chat-Sequenz geschlossen!");
        }

        /// <summary>
        /// Stoppt die Chat-Sequenz und schliesst den Chat (Legacy-Support).
        /// </summary>
        public void StopChatSequence()
        {
            CloseChatSequence();
        }

        /// <summary>
        /// Setzt den Chat zurück (alle Messages verstecken und neu starten).
        /// </summary>
        public void ResetChat()
        {
            if (_chatSequenceController != null)
            {
                // Only hides messages and stops the run; the chat object, panels and
                // IsAnyChatActive are left as they are.
                _chatSequenceController.ResetAll();
            }

            // Reaktiviere den Button
            if (chatButton != null)
            {
                chatButton.interactable = true;
            }
        }

        /// <summary>
        /// Coroutine, die den Chat automatisch nach einer Verzögerung ausblendet.
        /// </summary>
        private System.Collections.IEnumerator AutoHideChatCoroutine()
        {
            // Warte bis die Sequenz beendet ist plus den Delay
            float totalDelay = CalculateTotalChatTime();
            // The wait is computed once at start, so delays changed during the run do not move the
            // hide time. With the default autoHideDelay of 5 and 3.5 s of messages the chat closes
            // after 8.5 s.
            yield return new WaitForSeconds(totalDelay + autoHideDelay);
            
            CloseChatSequence();
        }

        /// <summary>
        /// Berechnet die Gesamtzeit für alle Chat-Messages.
        /// </summary>
        private float CalculateTotalChatTime()
        {
            // With no controller or no delay list the auto-hide waits a flat 2 seconds plus
            // autoHideDelay.
            if (_chatSequenceController == null || _chatSequenceController.perMessageDelaySeconds == null)
            {
                return 2f; // Fallback
            }

            float total = 0f;
            foreach (float delay in _chatSequenceController.perMessageDelaySeconds)
            {
                total += delay;
            }

            // The sum of all delays, including index 0, which is zero in BeforeEachMessage mode.
            // Example: delays 0, 1.5, 2 give 3.5 s; delays 0, 0.5 give 0.5 and are raised to 2 s.
            return Mathf.Max(2f, total); // Mindestens 2 Sekunden
        }

        /// <summary>
        /// Zusätzliche öffentliche Methode zum Starten (falls extern aufgerufen).
        /// </summary>
        public void OnStartChatButtonPressed()
        {
            StartChatSequence();
        }

        /// <summary>
        /// Zusätzliche öffentliche Methode zum Stoppen.
        /// </summary>
        public void OnStopChatButtonPressed()
        {
            StopChatSequence();
        }

        /// <summary>
        /// Zusätzliche öffentliche Methode zum Schließen.
        /// </summary>
        public void OnCloseChatButtonPressed()
        {
            CloseChatSequence();
        }

        /// <summary>
        /// Zusätzliche öffentliche Methode zum Zurücksetzen.
        /// </summary>
        public void OnResetChatButtonPressed()
        {
            ResetChat();
        }

        /// <summary>
        /// Gibt zurück, ob der Chat aktuell geöffnet ist.
        /// </summary>
        public bool IsChatOpen()
        {
            return _chatIsOpen;
        }
    }
}
