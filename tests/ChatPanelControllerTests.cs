/*
 * Checks how ChatPanelController swaps a Home panel for a chat panel: opening, closing,
 * auto-hiding, resetting, and refusing to open. Each ChatScene wires one panel to a home object, a
 * chat button, a close button and a three-message ChatSequenceController, all under an inactive
 * root. Scene.Start then activates the root and runs one frame so the panel's Start has hidden the
 * chat side. The tests drive the panel through button clicks or direct calls, and move time with
 * PlayerLoop.Advance. They assert on object activity, button interactability and the open flags.
 */
using System.Collections.Generic;
using DALDARIO.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DALDARIO.UI.Tests
{
    public class ChatPanelControllerTests
    {
        /// <summary>
        /// A Home panel with the chat button, an Agent panel with the chat, and the X button.
        /// </summary>
        private sealed class ChatScene
        {
            /// <summary>
            /// Every field below is assigned while this root is still inactive, so the panel's
            /// Start sees the finished wiring only when Scene.Start activates the root.
            /// </summary>
            public readonly GameObject root = Scene.Root();
            public readonly GameObject home;
            public readonly GameObject agent;
            public readonly Button chatButton;
            public readonly Button closeButton;
            public readonly ChatSequenceController chat;
            public readonly ChatPanelController panel;

            public ChatScene(params float[] delays)
            {
                home = Scene.Child("Home", root);
                chatButton = Scene.Child("Chat", home).AddComponent<Button>();
                agent = Scene.Child("Agent", root);
                chat = Scene.Chat(agent, 3, delays);
                closeButton = Scene.Child("X", root).AddComponent<Button>();
                panel = root.AddComponent<ChatPanelController>();
                panel.chatButton = chatButton;
                panel.chatSequenceObject = chat.gameObject;
                panel.enablePanelSwitching = true;
                panel.originalPanel = home;
                panel.closeChatButton = closeButton;
                // Both the agent panel and the close button's object are listed, so the tests can
                // check that both turn on with the chat and both turn off on close. Home, as
                // originalPanel, does the opposite.
                panel.objectsToActivateOnChatOpen = new List<GameObject> { agent, closeButton.gameObject };
            }
        }

        [Fact]
        public void ChatButton_OpensChatAndPlaysIt()
        {
            ChatScene scene = new ChatScene(0f, 1f, 1f);
            Scene.Start(scene.root);
            // The panel's Start hid the agent panel and the chat object, even though both were
            // created active.
            Assert.False(scene.agent.activeSelf);
            Assert.False(scene.chat.gameObject.activeSelf);

            scene.chatButton.Click();
            Assert.False(scene.home.activeSelf);
            Assert.True(scene.agent.activeSelf && scene.closeButton.gameObject.activeSelf);
            Assert.True(scene.chat.gameObject.activeInHierarchy);
            // With delays (0, 1, 1), only the first message appears at once. The second waits its
            // own 1 s, as checked after the Advance below.
            Assert.Equal(new[] { true, false, false }, Scene.Shown(scene.chat));
            Assert.False(scene.chatButton.interactable);
            // IsAnyChatActive is static, so every panel shares it. That is why Scene.cs turns off
            // parallel test runs.
            Assert.True(ChatPanelController.IsAnyChatActive);
            Assert.True(scene.panel.IsChatOpen());

            PlayerLoop.Advance(1f);
            Assert.Equal(new[] { true, true, false }, Scene.Shown(scene.chat));
        }

        [Fact]
        public void CloseButton_ClosesChat_SecondCloseOrOpenChangesNothing()
        {
            ChatScene scene = new ChatScene(0f, 1f, 1f);
            Scene.Start(scene.root);
            scene.chatButton.Click();
            PlayerLoop.Advance(1f);
            // A second open while the chat is open does not restart playback: the two shown
            // messages stay shown and the third stays hidden.
            scene.panel.OnStartChatButtonPressed();
            Assert.Equal(new[] { true, true, false }, Scene.Shown(scene.chat));

            scene.closeButton.Click();
            Assert.False(scene.chat.gameObject.activeSelf);
            Assert.False(scene.agent.activeSelf || scene.closeButton.gameObject.activeSelf);
            Assert.True(scene.home.activeSelf);
            Assert.True(scene.chatButton.interactable);
            Assert.False(ChatPanelController.IsAnyChatActive);
            Assert.False(scene.panel.IsChatOpen());

            // A close while nothing is open must leave the button as it is, so it is disabled
            // first to make any change visible.
            scene.chatButton.interactable = false;
            scene.panel.OnCloseChatButtonPressed();
            Assert.False(scene.chatButton.interactable);
        }

        [Fact]
        public void AutoHide_ClosesAfterSumOfDelaysAtLeastTwoSecondsPlusAutoHideDelay_CountedFromTheLastOpen()
        {
            // The delays sum to 2.5 s here and to 0.5 s in the short chat. The short sum is raised
            // to the 2 s floor before autoHideDelay is added.
            ChatScene longChat = new ChatScene(0f, 1f, 1.5f);
            ChatScene shortChat = new ChatScene(0f, 0.25f, 0.25f);
            foreach (ChatScene scene in new[] { longChat, shortChat })
            {
                scene.panel.autoHideChatAfterSequence = true;
                scene.panel.autoHideDelay = 1f;
                Scene.Start(scene.root);
            }
            longChat.chatButton.Click();
            shortChat.chatButton.Click();

            // Short chat: max(0.5, 2) + 1 = 3.0 s, so it is still open at 2.99 s and closed at
            // 3.00 s.
            PlayerLoop.Advance(2.99f);
            Assert.True(shortChat.panel.IsChatOpen());
            PlayerLoop.Advance(0.01f);
            Assert.False(shortChat.panel.IsChatOpen());
            // Long chat: 2.5 + 1 = 3.5 s, so it is open at the running total of 3.49 s and closed
            // at 3.50 s, with Home shown again.
            PlayerLoop.Advance(0.49f);
            Assert.True(longChat.panel.IsChatOpen());
            PlayerLoop.Advance(0.01f);
            Assert.False(longChat.panel.IsChatOpen());
            Assert.True(longChat.home.activeSelf);

            // Open, close after 1 s, then reopen. The first open's timer would fire 2.5 s into the
            // reopen, but the chat stays open until 3.5 s after the last open.
            longChat.chatButton.Click();
            PlayerLoop.Advance(1f);
            longChat.closeButton.Click();
            longChat.chatButton.Click();
            PlayerLoop.Advance(3.49f);
            Assert.True(longChat.panel.IsChatOpen());
            PlayerLoop.Advance(0.01f);
            Assert.False(longChat.panel.IsChatOpen());
        }

        [Fact]
        public void ResetChat_HidesShownMessagesAndFreesChatButton()
        {
            ChatScene scene = new ChatScene(0f, 1f, 1f);
            Scene.Start(scene.root);
            scene.chatButton.Click();
            PlayerLoop.Advance(1f);

            // Reset hides every shown message and unlocks the button. The 2 s Advance that follows
            // shows that playback does not carry on afterwards.
            scene.panel.OnResetChatButtonPressed();
            Assert.Equal(new[] { false, false, false }, Scene.Shown(scene.chat));
            Assert.True(scene.chatButton.interactable);
            PlayerLoop.Advance(2f);
            Assert.Equal(new[] { false, false, false }, Scene.Shown(scene.chat));
        }

        [Fact]
        public void ChatObjectWithoutSequenceController_ChatButtonOpensNothing()
        {
            ChatScene scene = new ChatScene(0f, 1f, 1f);
            // This child has no ChatSequenceController. Start still hides it along with the agent
            // panel.
            GameObject plain = Scene.Child("Plain", scene.agent);
            scene.panel.chatSequenceObject = plain;
            Scene.Start(scene.root);

            // Without a controller the click changes nothing: Home stays, the chat side stays
            // hidden, and the button stays usable.
            scene.chatButton.Click();
            Assert.True(scene.home.activeSelf);
            Assert.False(scene.agent.activeSelf || plain.activeSelf);
            Assert.True(scene.chatButton.interactable);
            Assert.False(scene.panel.IsChatOpen());
        }
    }
}
