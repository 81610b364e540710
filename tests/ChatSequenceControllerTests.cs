/*
 * Checks ChatSequenceController's timed reveal of its child messages and its link to PanelBinder.
 * Each test builds a chat with Scene.Chat under an inactive root and activates the root, which
 * collects the children as messages and starts playback straight away. The test then steps time
 * with PlayerLoop.Advance and compares Scene.Shown against the expected visibility. The tests also
 * cover both delay mapping modes, stopping and replaying on deactivation, how the delay list is
 * fitted to the message count, and the swap between a default view and a second view when the
 * sequence completes.
 */
using System.Collections.Generic;
using DALDARIO.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DALDARIO.UI.Tests
{
    public class ChatSequenceControllerTests
    {
        [Fact]
        public void BeforeEachMessage_ShowsFirstAtOnceAndEachNextAfterItsDelay()
        {
            GameObject root = Scene.Root();
            // Three messages with delays (0, 1, 2). In the default mode each delay is waited
            // before its own message.
            ChatSequenceController chat = Scene.Chat(root, 3, 0f, 1f, 2f);
            int completed = 0;
            chat.onSequenceCompleted.AddListener(() => completed++);

            // No frame is run: the activation alone has filled messages and shown the first one.
            root.SetActive(true);
            Assert.Equal(3, chat.messages.Count);
            Assert.Equal(new[] { true, false, false }, Scene.Shown(chat));
            Assert.True(chat.IsRunning);

            PlayerLoop.Advance(0.99f);
            Assert.Equal(new[] { true, false, false }, Scene.Shown(chat));
            // At a running total of 2.99 s the second message (due at 1 s) is shown. The third is
            // due at 1 + 2 = 3 s.
            PlayerLoop.Advance(2f);
            Assert.Equal(new[] { true, true, false }, Scene.Shown(chat));
            Assert.Equal(0, completed);
            PlayerLoop.Advance(0.01f);
            Assert.Equal(new[] { true, true, true }, Scene.Shown(chat));
            Assert.Equal(1, completed);
            Assert.False(chat.IsRunning);

            // The completion event fires once per run and not again while the chat sits finished.
            PlayerLoop.Advance(5f);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void BetweenMessages_WaitsDelayIBetweenMessageIAndTheNext()
        {
            GameObject root = Scene.Root();
            // There are only two delays for three messages: 1 s after message 0 and 2 s after
            // message 1.
            ChatSequenceController chat = Scene.Chat(root, 3, 1f, 2f);
            chat.delayMapping = ChatSequenceController.DelayMappingMode.BetweenMessages;

            root.SetActive(true);
            PlayerLoop.Advance(0.99f);
            Assert.Equal(new[] { true, false, false }, Scene.Shown(chat));
            PlayerLoop.Advance(0.01f);
            Assert.Equal(new[] { true, true, false }, Scene.Shown(chat));
            // The third message is due at 1 + 2 = 3 s, so it is still hidden at 2.99 s.
            PlayerLoop.Advance(1.99f);
            Assert.Equal(new[] { true, true, false }, Scene.Shown(chat));
            PlayerLoop.Advance(0.01f);
            Assert.Equal(new[] { true, true, true }, Scene.Shown(chat));
        }

        [Fact]
        public void Deactivating_StopsAndHides_ActivatingAgainReplaysFromFirst()
        {
            GameObject root = Scene.Root();
            ChatSequenceController chat = Scene.Chat(root, 3, 0f, 1f, 1f);
            int completed = 0;
            chat.onSequenceCompleted.AddListener(() => completed++);
            root.SetActive(true);
            PlayerLoop.Advance(1f);

            // Deactivating one second in, with two messages shown, stops the run and hides every
            // message. No completion fires while the chat is inactive.
            root.SetActive(false);
            Assert.False(chat.IsRunning);
            Assert.Equal(new[] { false, false, false }, Scene.Shown(chat));
            PlayerLoop.Advance(5f);
            Assert.Equal(0, completed);

            // On reactivation the run starts again from message 0 and completes after 0 + 1 + 1 =
            // 2 s.
            root.SetActive(true);
            Assert.Equal(new[] { true, false, false }, Scene.Shown(chat));
            PlayerLoop.Advance(2f);
            Assert.Equal(new[] { true, true, true }, Scene.Shown(chat));
            Assert.Equal(1, completed);
        }

        [Fact]
        public void DelayList_IsFittedToTheMessages_FirstForcedToZero_NegativeWaitsNothing()
        {
            GameObject root = Scene.Root();
            // Four delays for three messages are cut to three, with the first forced to 0. Two
            // delays are padded with 0 to reach three.
            ChatSequenceController trimmed = Scene.Chat(root, 3, 5f, -1f, 1f, 7f);
            ChatSequenceController padded = Scene.Chat(root, 3, 0f, 1f);

            root.SetActive(true);
            Assert.Equal(new List<float> { 0f, -1f, 1f }, trimmed.perMessageDelaySeconds);
            // The -1 delay waits nothing, so the second message shows together with the first.
            Assert.Equal(new[] { true, true, false }, Scene.Shown(trimmed));
            Assert.Equal(new List<float> { 0f, 1f, 0f }, padded.perMessageDelaySeconds);

            PlayerLoop.Advance(1f);
            Assert.Equal(new[] { true, true, true }, Scene.Shown(trimmed));
            // The padded chat's third message has delay 0, so it follows the second at 1 s.
            Assert.Equal(new[] { true, true, true }, Scene.Shown(padded));
        }

        [Fact]
        public void PanelBinder_ShowsDefaultOnEnable_SecondOnCompletion_DefaultAgainOnReset()
        {
            GameObject root = Scene.Root();
            GameObject agent = Scene.Child("Agent", root);
            GameObject defaultView = Scene.Child("Default", agent);
            GameObject secondView = Scene.Child("Second", agent);
            Button reset = Scene.Child("Reset", secondView).AddComponent<Button>();
            GameObject other = Scene.Child("Other", root);
            GameObject otherDefault = Scene.Child("Default", other);
            GameObject otherSecond = Scene.Child("Second", other);
            // Only the agent panel has a binding. The other chat's assignedPanelRoot therefore
            // matches no binding.
            root.AddComponent<PanelBinder>().Bindings.Add(new PanelBinder.PanelBinding
            {
                panelRoot = agent,
                defaultChild = defaultView,
                secondChild = secondView
            });
            ChatSequenceController chat = Scene.Chat(agent, 2, 0f, 1f);
            chat.assignedPanelRoot = agent;
            chat.resetToDefaultButton = reset;
            Scene.Chat(other, 2, 0f, 1f).assignedPanelRoot = other;

            // Enabling the bound chat shows the default view and hides the second view.
            root.SetActive(true);
            Assert.True(defaultView.activeSelf);
            Assert.False(secondView.activeSelf);

            // After completion the views swap. The unbound panel's two children keep their
            // original active state.
            PlayerLoop.Advance(1f);
            Assert.False(defaultView.activeSelf);
            Assert.True(secondView.activeSelf);
            Assert.True(otherDefault.activeSelf && otherSecond.activeSelf);

            // The reset button, placed inside the second view, brings the default view back.
            reset.Click();
            Assert.True(defaultView.activeSelf);
            Assert.False(secondView.activeSelf);
        }
    }
}
