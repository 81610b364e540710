using System.Collections.Generic;
using DALDARIO.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using HideMode = DALDARIO.UI.ChatInfoPanelController.HideMode;
using PanelChatMapping = DALDARIO.UI.ChatInfoPanelController.PanelChatMapping;

namespace DALDARIO.UI.Tests
{
    public class ChatInfoPanelControllerTests
    {
        /// <summary>
        /// The global Info, X and Back buttons and a ChatInfoPanelController over the panels added.
        /// </summary>
        private sealed class InfoScene
        {
            public readonly GameObject root = Scene.Root();
            public readonly Button info;
            public readonly Button close;
            public readonly Button back;
            public readonly ChatInfoPanelController controller;
            private readonly List<PanelChatMapping> _mappings = new List<PanelChatMapping>();

            public InfoScene(HideMode mode)
            {
                info = Scene.Child("Info", root).AddComponent<Button>();
                close = Scene.Child("X", root).AddComponent<Button>();
                back = Scene.Child("Back", root).AddComponent<Button>();
                controller = root.AddComponent<ChatInfoPanelController>();
                SceneLoader.SetField(controller, "infoButton", info);
                SceneLoader.SetField(controller, "closeButton", close);
                SceneLoader.SetField(controller, "backButton", back);
                SceneLoader.SetField(controller, "panelMappings", _mappings);
                SceneLoader.SetField(controller, "hideMode", mode);
            }

            /// <summary>A panel with a chat of three messages, 1 s apart, and one info object.</summary>
            public PanelChatMapping Panel(string name)
            {
                GameObject panel = Scene.Child(name, root);
                PanelChatMapping mapping = new PanelChatMapping
                {
                    panelRoot = panel,
                    chatSequenceController = Scene.Chat(panel, 3, 0f, 1f, 1f),
                    infoContentRoots = new List<GameObject> { Scene.Child("Info", panel) }
                };
                _mappings.Add(mapping);
                return mapping;
            }

            /// <summary>X, Info and Back as a player sees them.</summary>
            public bool[] Buttons() => new[] { Visible(close.gameObject), Visible(info.gameObject), Visible(back.gameObject) };
        }

        private static bool Visible(GameObject go)
        {
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            return go.activeInHierarchy && (group == null || group.alpha > 0f);
        }

        [Theory]
        [InlineData(HideMode.CanvasGroup)]
        [InlineData(HideMode.SetActive)]
        public void InfoButton_PausesChatAndShowsInfo_BackRestartsChat(HideMode mode)
        {
            InfoScene scene = new InfoScene(mode);
            PanelChatMapping panel = scene.Panel("Agent");
            ChatSequenceController chat = panel.chatSequenceController;
            Scene.Start(scene.root);
            Assert.Equal(new[] { true, true, false }, scene.Buttons());
            Assert.False(Visible(panel.infoContentRoots[0]));
            PlayerLoop.Advance(1f);

            scene.back.Click();
            scene.info.Click();
            Assert.True(scene.controller.IsInfoOpen);
            Assert.False(chat.IsRunning);
            Assert.False(Visible(chat.gameObject));
            Assert.Equal(mode == HideMode.CanvasGroup, chat.gameObject.activeSelf);
            Assert.True(Visible(panel.infoContentRoots[0]));
            Assert.Equal(new[] { false, false, true }, scene.Buttons());
            PlayerLoop.Advance(5f);
            Assert.False(Scene.Shown(chat)[2]);

            scene.info.Click();
            scene.back.Click();
            Assert.False(scene.controller.IsInfoOpen);
            Assert.True(chat.IsRunning);
            Assert.True(Visible(chat.gameObject));
            Assert.False(Visible(panel.infoContentRoots[0]));
            Assert.Equal(new[] { true, true, false }, scene.Buttons());
            PlayerLoop.Advance(2f);
            Assert.Equal(new[] { true, true, true }, Scene.Shown(chat));
        }

        [Fact]
        public void InfoButton_ActsOnTheVisiblePanel()
        {
            InfoScene scene = new InfoScene(HideMode.CanvasGroup);
            PanelChatMapping inactive = scene.Panel("Inactive");
            PanelChatMapping faded = scene.Panel("Faded");
            PanelChatMapping visible = scene.Panel("Visible");
            inactive.panelRoot.SetActive(false);
            faded.panelRoot.AddComponent<CanvasGroup>().alpha = 0f;
            Scene.Start(scene.root);

            scene.info.Click();
            Assert.False(visible.chatSequenceController.IsRunning);
            Assert.True(Visible(visible.infoContentRoots[0]));
            Assert.True(faded.chatSequenceController.IsRunning);
            Assert.Equal(0f, faded.infoContentRoots[0].GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void InfoWithoutVisiblePanel_OrBackBeforeInfo_ChangesNothing_StoppedChatStaysStopped()
        {
            InfoScene scene = new InfoScene(HideMode.CanvasGroup);
            PanelChatMapping panel = scene.Panel("Agent");
            Scene.Start(scene.root);
            panel.panelRoot.SetActive(false);
            scene.info.Click();
            Assert.False(scene.controller.IsInfoOpen);
            Assert.Equal(new[] { true, true, false }, scene.Buttons());

            panel.panelRoot.SetActive(true);
            scene.controller.BackToChat();
            Assert.Equal(new[] { true, true, false }, scene.Buttons());

            ChatSequenceController chat = panel.chatSequenceController;
            int completed = 0;
            chat.onSequenceCompleted.AddListener(() => completed++);
            PlayerLoop.Advance(2f);
            Assert.Equal(1, completed);
            scene.info.Click();
            scene.back.Click();
            Assert.False(chat.IsRunning);
            PlayerLoop.Advance(3f);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void PauseAndResume_ActOnTheVisiblePanel_ForPanelOnTheNamedOne()
        {
            InfoScene scene = new InfoScene(HideMode.CanvasGroup);
            ChatSequenceController visible = scene.Panel("Visible").chatSequenceController;
            PanelChatMapping faded = scene.Panel("Faded");
            faded.panelRoot.AddComponent<CanvasGroup>().alpha = 0f;
            Scene.Start(scene.root);

            scene.controller.PauseChat();
            Assert.False(visible.IsRunning);
            Assert.True(faded.chatSequenceController.IsRunning);
            scene.controller.ResumeChat();
            Assert.True(visible.IsRunning);

            scene.controller.PauseChatForPanel(faded.panelRoot);
            Assert.False(faded.chatSequenceController.IsRunning);
            Assert.True(visible.IsRunning);
            scene.controller.ResumeChatForPanel(faded.panelRoot);
            Assert.True(faded.chatSequenceController.IsRunning);
        }
    }
}
