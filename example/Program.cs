using System;
using System.Collections.Generic;
using System.Globalization;
using DALDARIO.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DALDARIO.UI.Example
{
    /// <summary>
    /// Does Unity's part for the scripts of src/: builds one scene in code, as a scene file would
    /// hold it, and lets a user click its buttons and let game time pass, one command a line:
    /// "click NAME" or "wait SECONDS". After each line it prints what a player would see.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            GameObject root = BuildScene();
            root.SetActive(true);
            PlayerLoop.Frame();
            Print(root, 0);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                Console.WriteLine($"> {line.Trim()}");
                if (words.Length == 2 && words[0] == "click")
                {
                    Button button = FindButton(root, words[1]);
                    if (button == null)
                    {
                        Console.WriteLine($"No button named '{words[1]}' in the scene.");
                        continue;
                    }
                    button.Click();
                }
                else if (words.Length == 2 && words[0] == "wait"
                    && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                {
                    PlayerLoop.Advance(seconds);
                }
                else
                {
                    Console.WriteLine("Not a command; use 'click NAME' or 'wait SECONDS'.");
                    continue;
                }
                Print(root, 0);
            }
        }

        /// <summary>
        /// The scene under an inactive root: a Home panel with the chat button, an Agent panel with
        /// its two views, its chat and its info, and the global Info, X and Back buttons.
        /// </summary>
        private static GameObject BuildScene()
        {
            GameObject root = new GameObject("Canvas");
            root.SetActive(false);

            GameObject home = Child("Home", root);
            Button chatButton = Child("Chat", home).AddComponent<Button>();

            GameObject agent = Child("Agent", root);
            GameObject defaultView = Child("Default", agent);
            GameObject secondView = Child("Second", agent);
            Button resetButton = Child("Reset", secondView).AddComponent<Button>();
            root.AddComponent<PanelBinder>().Bindings.Add(new PanelBinder.PanelBinding
            {
                panelRoot = agent,
                defaultChild = defaultView,
                secondChild = secondView
            });

            GameObject chatObject = Child("Chat messages", agent);
            for (int i = 1; i <= 3; i++)
            {
                Child("Message " + i, chatObject);
            }
            ChatSequenceController chat = chatObject.AddComponent<ChatSequenceController>();
            chat.perMessageDelaySeconds = new List<float> { 0f, 1f, 1.5f };
            chat.assignedPanelRoot = agent;
            chat.resetToDefaultButton = resetButton;
            chat.onSequenceCompleted = new UnityEvent();
            GameObject info = Child("Info", agent);

            Button infoButton = Child("Info", root).AddComponent<Button>();
            Button closeButton = Child("X", root).AddComponent<Button>();
            Button backButton = Child("Back", root).AddComponent<Button>();

            ChatPanelController chatPanel = root.AddComponent<ChatPanelController>();
            chatPanel.chatButton = chatButton;
            chatPanel.chatSequenceObject = chatObject;
            chatPanel.enablePanelSwitching = true;
            chatPanel.originalPanel = home;
            chatPanel.closeChatButton = closeButton;
            chatPanel.objectsToActivateOnChatOpen = new List<GameObject>
            {
                agent, infoButton.gameObject, closeButton.gameObject, backButton.gameObject
            };

            ChatInfoPanelController infoPanel = root.AddComponent<ChatInfoPanelController>();
            SceneLoader.SetField(infoPanel, "infoButton", infoButton);
            SceneLoader.SetField(infoPanel, "closeButton", closeButton);
            SceneLoader.SetField(infoPanel, "backButton", backButton);
            SceneLoader.SetField(infoPanel, "panelMappings", new List<ChatInfoPanelController.PanelChatMapping>
            {
                new ChatInfoPanelController.PanelChatMapping
                {
                    panelRoot = agent,
                    chatSequenceController = chat,
                    infoContentRoots = new List<GameObject> { info }
                }
            });
            return root;
        }

        private static GameObject Child(string name, GameObject parent)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child;
        }

        /// <summary>The first button of that name, in hierarchy order.</summary>
        private static Button FindButton(GameObject go, string name)
        {
            Button button = go.GetComponent<Button>();
            if (go.name == name && button != null)
            {
                return button;
            }
            for (int i = 0; i < go.transform.childCount; i++)
            {
                button = FindButton(go.transform.GetChild(i).gameObject, name);
                if (button != null)
                {
                    return button;
                }
            }
            return null;
        }

        /// <summary>
        /// Prints the objects a player sees: active in the hierarchy and not hidden by a CanvasGroup
        /// with alpha 0, indented by depth.
        /// </summary>
        private static void Print(GameObject go, int depth)
        {
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (!go.activeSelf || (group != null && group.alpha <= 0f))
            {
                return;
            }
            Button button = go.GetComponent<Button>();
            string mark = button == null ? "" : button.interactable ? " [button]" : " [button, not interactable]";
            Console.WriteLine(new string(' ', 2 * depth) + go.name + mark);
            for (int i = 0; i < go.transform.childCount; i++)
            {
                Print(go.transform.GetChild(i).gameObject, depth + 1);
            }
        }
    }
}
