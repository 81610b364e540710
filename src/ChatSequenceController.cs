using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DALDARIO.UI
{
    /// <summary>
    /// Displays a sequence of chat bubble GameObjects one after another with a configurable delay per message.
    /// Attach this to a parent GameObject that contains the message items as children (in the intended order),
    /// or manually assign the messages in the inspector.
    /// </summary>
    public class ChatSequenceController : MonoBehaviour
    {
        /// <summary>
        /// How the delay list is interpreted.
        /// - BeforeEachMessage: Delay[i] is applied BEFORE showing Message[i] (Delay[0] is forced to 0).
        /// - BetweenMessages: Delay[i] is applied BETWEEN Message[i] and Message[i+1].
        /// </summary>
        public enum DelayMappingMode
        {
            BeforeEachMessage,
            BetweenMessages
        }

        [Header("Messages (display order)")]
        [Tooltip("Messages will be shown in this order. Leave empty and enable Auto Collect to use children of the parent.")]
        public List<GameObject> messages = new List<GameObject>();
        
        [Header("Container (optional)")]
        [Tooltip("Parent transform that contains the message GameObjects as children. Defaults to this transform.")]
        public Transform messagesParent;

        [Header("Behaviour")]
        [Tooltip("Automatically collect all direct children from the parent as messages.")]
        public bool autoCollectChildren = true;
        [Tooltip("Hide all messages on Awake before starting the sequence.")]
        public bool hideAllAtStart = true;
        [Tooltip("Automatically start the sequence on OnEnable.")]
        public bool startOnEnable = true;
        [Tooltip("When enabled, the chat resets on each OnEnable and starts from the beginning.")]
        public bool restartOnEnable = true;

        [Header("PanelBinder Integration (optional)")]
        [Tooltip("Panel-Root (aus PanelBinder.Bindings), dessen Default-/SecondChild je nach Chat-Status angezeigt wird.")]
        public GameObject assignedPanelRoot;
        [Tooltip("Beim Start des Chats das DefaultChild anzeigen; nach Abschluss auf SecondChild umschalten.")]
        public bool controlPanelChildViews = true;
        [Tooltip("Optionaler Button, der das Panel wieder auf das DefaultChild zurücksetzt.")]
        public Button resetToDefaultButton;

        [Header("Delays per message (seconds)")]
        [Tooltip("Delay before showing each message. Index 0 is ignored and forced to 0.")]
        public List<float> perMessageDelaySeconds = new List<float>();

        [Header("Events")]
        [Tooltip("Event wird ausgelöst, wenn die Chat-Sequenz vollständig durchgelaufen ist.")]
        public UnityEvent onSequenceCompleted;

        [Header("Delay Mapping")]
        [Tooltip("How to interpret the delay list: BeforeEachMessage = Delay[i] is before Message[i]; BetweenMessages = Delay[i] is between Message[i] and Message[i+1].")]
        public DelayMappingMode delayMapping = DelayMappingMode.BeforeEachMessage;

        private Coroutine _run;

        /// <summary>True while the sequence coroutine is running.</summary>
        public bool IsRunning => _run != null;

        private void Reset()
        {
            // Called when the component is added or reset in the Inspector (Editor-only).
            messagesParent = transform;
            AutoFillFromParent();
            SyncDelaysList();
        }

        private void OnValidate()
        {
            // Ensure list sizes are consistent while editing.
            SyncDelaysList();
        }

        private void Awake()
        {
            // Ensure parent reference.
            if (messagesParent == null)
            {
                messagesParent = transform;
            }

            if (autoCollectChildren)
            {
                AutoFillFromParent();
            }

            if (hideAllAtStart)
            {
                SetAllActive(false);
            }

            // Zeige initial das DefaultChild, wenn Panel zugewiesen
            TryShowDefaultChild();

            // Registriere Reset-Button
            if (resetToDefaultButton != null)
            {
                resetToDefaultButton.onClick.AddListener(ResetAssignedPanelToDefault);
            }
        }

        private void OnEnable()
        {
            if (autoCollectChildren)
            {
                AutoFillFromParent();
            }

            // Resetting before TryShowDefaultChild and StartSequence makes each enable begin from
            // hidden messages and the default panel view.
            if (restartOnEnable)
            {
                ResetAll();
            }

            // Zeige beim Start das DefaultChild, wenn Panel zugewiesen
            TryShowDefaultChild();

            if (startOnEnable)
            {
                StartSequence();
            }
        }

        private void OnDisable()
        {
            // Stopping on disable leaves _run null so the next enable starts cleanly; a stopped
            // run never fires completion.
            StopSequence();

            // reset to clean state so it can be timed again when enabled
            if (restartOnEnable)
            {
                SetAllActive(false);
            }
        }

        private void OnDestroy()
        {
            if (resetToDefaultButton != null)
            {
                resetToDefaultButton.onClick.RemoveListener(ResetAssignedPanelToDefault);
            }
        }

        /// <summary>
        /// Starts sequence (cancels previous run if needed).
        /// </summary>
        public void StartSequence()
        {
            if (_run != null)
            {
                // StopCoroutine leaves messages already shown, so a restart without ResetAll
                // continues over visible messages.
                StopCoroutine(_run);
            }
            _run = StartCoroutine(RunSequence());
        }

        /// <summary>
        /// Stops a currently running sequence coroutine, if any.
        /// </summary>
        public void StopSequence()
        {
            if (_run != null)
            {
                StopCoroutine(_run);
                _run = null;
            }
        }

        /// <summary>
        /// Deactivates all messages.
        /// </summary>
        public void ResetAll()
        {
            StopSequence();
            SetAllActive(false);
        }

        private IEnumerator RunSequence()
        {
            if (messages == null || messages.Count == 0)
            {
                yield break;
            }

            SyncDelaysList();

            if (delayMapping == DelayMappingMode.BeforeEachMessage)
            {
                // Edge case: single message -> no timing needed, just show it.
                if (messages.Count == 1)
                {
                    // One message is shown at once whatever its delay value.
                    SafeSetActive(messages[0], true);
                    _run = null;
                    // The panel switches to its second view before onSequenceCompleted is invoked,
                    // so listeners see the follow-up view.
                    if (controlPanelChildViews) TryShowSecondChild();
                    onSequenceCompleted?.Invoke();
                    yield break;
                }

                for (int i = 0; i < messages.Count; i++)
                {
                    // Negative delays are treated as zero; index 0 is zeroed again here in case
                    // the list was edited after syncing.
                    float wait = Mathf.Max(0f, perMessageDelaySeconds[i]);
                    if (i == 0)
                    {
                        wait = 0f;
                    }
                    if (wait > 0f)
                    {
                        yield return new WaitForSeconds(wait);
                    }
                    SafeSetActive(messages[i], true);
                }

                // Cleared before the event fires so IsRunning is already false for handlers, and a
                // handler that calls StartSequence does not have its new run overwritten.
                _run = null;
                if (controlPanelChildViews)
                {
                    TryShowSecondChild();
                }
                
                // Sequenz abgeschlossen: Event auslösen
                onSequenceCompleted?.Invoke();
            }
            else // BetweenMessages
            {
                // Show the first message immediately.
                SafeSetActive(messages[0], true);

                for (int i = 1; i < messages.Count; i++)
                {
                    // Wait between the previous and current message.
                    float wait = Mathf.Max(0f, perMessageDelaySeconds[i - 1]);
                    if (wait > 0f)
                    {
                        yield return new WaitForSeconds(wait);
                    }
                    SafeSetActive(messages[i], true);
                }

                _run = null;
                if (controlPanelChildViews)
                {
                    TryShowSecondChild();
                }
                
                // Sequenz abgeschlossen: Event auslösen
                onSequenceCompleted?.Invoke();
            }
        }

        /// <summary>
        /// Collects all direct children from the parent transform into messages list.
        /// </summary>
        private void AutoFillFromParent()
        {
            if (messagesParent == null) return;
            // The list is rebuilt from direct children only, replacing any inspector assignment;
            // children keep hierarchy order.
            messages.Clear();
            for (int i = 0; i < messagesParent.childCount; i++)
            {
                Transform t = messagesParent.GetChild(i);
                if (t != null)
                {
                    messages.Add(t.gameObject);
                }
            }
            // Keeps delays aligned with the new message count; extra delays are trimmed and lost.
            SyncDelaysList();
        }

        private void SetAllActive(bool active)
        {
            if (messages != null)
            {
                for (int i = 0; i < messages.Count; i++)
                {
                    SafeSetActive(messages[i], active);
                }
            }
            else if (messagesParent != null)
            {
                for (int i = 0; i < messagesParent.childCount; i++)
                {
                    SafeSetActive(messagesParent.GetChild(i)?.gameObject, active);
                }
            }
        }

        private void SafeSetActive(GameObject go, bool active)
        {
            // SetActive is skipped when the state already matches, avoiding repeat enable and
            // disable callbacks.
            if (go != null && go.activeSelf != active)
            {
                go.SetActive(active);
            }
        }

        /// <summary>
        /// Ensures delays list matches messages count, filling with zeros and clamping extras.
        /// In BeforeEachMessage mode, index 0 is clamped to 0 to remove leading delay.
        /// </summary>
        private void SyncDelaysList()
        {
            int messagesCount = messages != null ? messages.Count : 0;
            // The list never ends up null; new slots are filled with 0 seconds.
            perMessageDelaySeconds ??= new List<float>(messagesCount);

            while (perMessageDelaySeconds.Count < messagesCount)
            {
                perMessageDelaySeconds.Add(0f);
            }
            if (perMessageDelaySeconds.Count > messagesCount)
            {
                perMessageDelaySeconds.RemoveRange(messagesCount, perMessageDelaySeconds.Count - messagesCount);
            }

            if (delayMapping == DelayMappingMode.BeforeEachMessage)
            {
                if (perMessageDelaySeconds.Count > 0)
                {
                    // In BeforeEachMessage mode the first message never waits; any value entered
                    // at index 0 is overwritten.
                    perMessageDelaySeconds[0] = 0f;
                }
            }
        }

        /// <summary>
        /// Versucht, das DefaultChild im Panel zu aktivieren.
        /// </summary>
        private void TryShowDefaultChild()
        {
            if (!controlPanelChildViews || assignedPanelRoot == null)
            {
                return;
            }
            PanelBinder.ResetPanelToDefault(assignedPanelRoot);
        }

        /// <summary>
        /// Versucht, das SecondChild im Panel zu aktivieren.
        /// </summary>
        private void TryShowSecondChild()
        {
            if (!controlPanelChildViews || assignedPanelRoot == null)
            {
                return;
            }
            PanelBinder.SetPanelChildView(assignedPanelRoot, PanelBinder.PanelChildView.Second);
        }

        /// <summary>
        /// Setzt das Panel auf das DefaultChild zurück.
        /// </summary>
        public void ResetAssignedPanelToDefault()
        {
            // Works even when controlPanelChildViews is off, unlike the automatic view changes.
            if (assignedPanelRoot == null)
            {
                return;
            }
            PanelBinder.ResetPanelToDefault(assignedPanelRoot);
        }
    }
}
