using System.Collections.Generic;
using System.Linq;
using DALDARIO.UI;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DALDARIO.UI.Tests
{
    /// <summary>
    /// Builds scenes as a scene file holds them: objects under an inactive root, activated once set up.
    /// </summary>
    internal static class Scene
    {
        public static GameObject Root()
        {
            GameObject root = new GameObject("Root");
            root.SetActive(false);
            return root;
        }

        public static GameObject Child(string name, GameObject parent)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child;
        }

        /// <summary>Activates the scene and runs one frame, so that the scripts' Start has run.</summary>
        public static void Start(GameObject root)
        {
            root.SetActive(true);
            PlayerLoop.Frame();
        }

        /// <summary>A chat object with its message children and the given delay list.</summary>
        public static ChatSequenceController Chat(GameObject parent, int messageCount, params float[] delays)
        {
            GameObject chat = Child("Chat", parent);
            for (int i = 0; i < messageCount; i++)
            {
                Child("Message " + i, chat);
            }
            ChatSequenceController controller = chat.AddComponent<ChatSequenceController>();
            controller.perMessageDelaySeconds = new List<float>(delays);
            controller.onSequenceCompleted = new UnityEvent();
            return controller;
        }

        public static bool[] Shown(ChatSequenceController chat) => chat.messages.Select(message => message.activeSelf).ToArray();
    }
}
