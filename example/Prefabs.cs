// The popup prefabs, built as assets for MetaGameManager's prefab fields and Instantiate.
using TMPro;
using UnityEngine;
using static Example.Placeholders;

namespace Example
{
    public static class Prefabs
    {
        /// <summary>The common popup: a title, a text and an OK or a yes/no pair of labelled buttons.</summary>
        public static RectTransform CommonPopup()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                var popup = new GameObject("CommonPopup", typeof(RectTransform));
                popup.AddComponent<Animator>().AddEvent("TriggerClose", 0.3f, "SetActiveFalse");
                popup.AddComponent<ClosePopup>();
                Child("Title", popup.transform).AddComponent<TextMeshProUGUI>();
                Child("Text", popup.transform).AddComponent<TextMeshProUGUI>();
                foreach (var name in new[] { "OkButton", "YesButton", "NoButton" })
                {
                    var button = Child(name, popup.transform);
                    button.AddComponent<UnityEngine.UI.Button>();
                    Child("Label", button.transform).AddComponent<TextMeshProUGUI>();
                }
                return (RectTransform)popup.transform;
            });
        }

        /// <summary>The variant choice: a row of items (one made from the inactive template a variant), a confirm and a close button.</summary>
        public static RectTransform ObjectTypePopup()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                var popup = new GameObject("ObjectTypePopup", typeof(RectTransform));
                popup.AddComponent<Animator>().AddEvent("TriggerClose", 0.3f, "SetActiveFalse");
                popup.AddComponent<ClosePopup>();
                var script = popup.AddComponent<global::ObjectTypePopup>();
                script.itemParent = Child("Items", popup.transform).transform;

                var template = Child("ItemTemplate", popup.transform);
                var item = template.AddComponent<ObjectTypePopupItem>();
                item.popup = script;
                item.image = Child("Image", template.transform).AddComponent<UnityEngine.UI.Image>();
                item.frameImage = Child("Frame", template.transform).AddComponent<UnityEngine.UI.Image>();
                item.coinsFrame = Child("CoinsFrame", template.transform);
                Child("Price", item.coinsFrame.transform).AddComponent<TextMeshProUGUI>();
                template.AddComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(item, "OnClick");
                Fill(item);
                template.SetActive(false);
                script.itemPrefab = item;

                var confirm = Button("ConfirmButton", popup.transform, script, "Confirm");
                script.buttonCG = confirm.gameObject.AddComponent<CanvasGroup>();
                Button("CloseButton", popup.transform, script, "Cancel");
                return (RectTransform)popup.transform;
            });
        }

        /// <summary>The to-do popup's frame: its three tabs (tasks, daily reward, settings) with their tab buttons; the tabs' content comes with the to-do list.</summary>
        public static RectTransform TodoPopup()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                var popup = new GameObject("TodoPopup", typeof(RectTransform));
                popup.AddComponent<Animator>().AddEvent("TriggerClose", 0.3f, "SetActiveFalse");
                var close = popup.AddComponent<ClosePopup>();
                var todo = popup.AddComponent<TodoListPopup>();
                todo.cg = popup.AddComponent<CanvasGroup>();
                var names = new[] { "TasksTab", "DailyRewardTab", "SettingsTab" };
                todo.tabs = new GameObject[3];
                todo.activeButtons = new GameObject[3];
                todo.inactiveButtons = new GameObject[3];
                for (int i = 0; i < 3; i++)
                {
                    todo.tabs[i] = Child(names[i], popup.transform);
                    todo.tabs[i].SetActive(false);
                    todo.activeButtons[i] = Child(names[i] + "Active", popup.transform);
                    todo.inactiveButtons[i] = Button(names[i] + "Button", popup.transform, todo, "ChangeTab").gameObject;
                    todo.inactiveButtons[i].GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
                    todo.inactiveButtons[i].GetComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(todo, "ChangeTab", i.ToString());
                }
                Button("CloseButton", popup.transform, close, "Close");
                return (RectTransform)popup.transform;
            });
        }

        /// <summary>The bubble Emma speaks a furniture's line in, registered under Prefabs/Emma/EmmaSpeechBubble.</summary>
        public static GameObject EmmaSpeechBubble()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                var bubble = new GameObject("EmmaSpeechBubble");
                var script = bubble.AddComponent<WorldSpeechBubble>();
                script.textObject = Child("Text", bubble.transform).AddComponent<TextMeshPro>();
                script.ThinkingText = Child("ThinkingText", bubble.transform).AddComponent<TextMeshPro>();
                script.spriteObject = Child("Sprite", bubble.transform).AddComponent<SpriteRenderer>();
                script.smallBubbles = new[] { Child("SmallBubble1", bubble.transform), Child("SmallBubble2", bubble.transform) };
                Fill(script);
                return bubble;
            });
        }
    }
}
