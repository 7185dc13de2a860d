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
    }
}
