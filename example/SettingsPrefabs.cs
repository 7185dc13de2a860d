// The settings tab's rows and the popups it opens (user info, language), the rate popup and the
// Facebook connect popup, built as assets for MetaGameManager's prefab fields.
using I2.Loc;
using TMPro;
using UnityEngine;
using static Example.Placeholders;

namespace Example
{
    public static class SettingsPrefabs
    {
        /// <summary>The settings rows: the sound, music, push and Facebook toggles (tap: flip) with their on and off icons, and the version and user line.</summary>
        public static void SettingsTab(Transform tab)
        {
            Toggle("SoundToggle", tab).soundButton = true;
            Toggle("MusicToggle", tab).musicButton = true;
            Toggle("PushToggle", tab).pushButton = true;
            Toggle("FacebookToggle", tab).facebookButton = true;
            var text = Child("VersionText", tab);
            text.AddComponent<TextMeshProUGUI>();
            text.AddComponent<SettingsUserText>();
        }

        static SettingsToggle Toggle(string name, Transform parent)
        {
            var go = Child(name, parent);
            var toggle = go.AddComponent<SettingsToggle>();
            toggle.iconOn = Child("On", go.transform);
            toggle.iconOff = Child("Off", go.transform);
            Child(name + "State", toggle.iconOn.transform).AddComponent<TextMeshProUGUI>().text = "on";
            Child(name + "State", toggle.iconOff.transform).AddComponent<TextMeshProUGUI>().text = "off";
            go.AddComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(toggle, "ToggleHandlePos");
            return toggle;
        }

        static GameObject Popup(string name)
        {
            var popup = new GameObject(name, typeof(RectTransform));
            popup.AddComponent<Animator>().AddEvent("TriggerClose", 0.3f, "SetActiveFalse");
            popup.AddComponent<ClosePopup>();
            return popup;
        }

        /// <summary>Personal data: request a copy, remove it, read the policy, close.</summary>
        public static RectTransform UserInfoPopup()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                var popup = Popup("UserInfoPopup");
                var script = popup.AddComponent<global::UserInfoPopup>();
                Button("ViewButton", popup.transform, script, "ClickedViewButton");
                Button("RemoveButton", popup.transform, script, "ClickedRemoveButton");
                Button("ReadMoreButton", popup.transform, script, "ClickedReadMore");
                Button("CloseButton", popup.transform, script, "Close");
                return (RectTransform)popup.transform;
            });
        }

        /// <summary>One LanguageItem button a language of the terms table, named after it, and a close button.</summary>
        public static RectTransform LanguagePopup()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                var popup = Popup("LanguagePopup");
                var close = popup.GetComponent<ClosePopup>();
                foreach (var language in LocalizationManager.GetAllLanguages())
                {
                    var item = Child(language, popup.transform).AddComponent<LanguageItem>();
                    item.Language = language;
                    item.closePopup = close;
                    item.gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(item, "Clicked");
                    Child("Label", item.transform).AddComponent<TextMeshProUGUI>().text = language;
                }
                Button("CloseButton", popup.transform, close, "Close");
                return (RectTransform)popup.transform;
            });
        }

        /// <summary>The rate popup: rate (to the store) and later.</summary>
        public static RectTransform RatePopup()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                var popup = Popup("RatePopup");
                var script = popup.AddComponent<global::RatePopup>();
                Child("Text", popup.transform).AddComponent<TextMeshProUGUI>().text = "Do you like the game? Rate it!";
                Button("RateButton", popup.transform, script, "ClickedRate");
                Button("LaterButton", popup.transform, script, "ClickedLater");
                return (RectTransform)popup.transform;
            });
        }

        /// <summary>The Facebook popup waits inactive on the popup canvas; the HUD's FacebookPopupButton opens it.</summary>
        public static GameObject FacebookOffer(Transform popups, Transform hud)
        {
            var popup = Popup("FacebookPopup");
            popup.transform.SetParent(popups, false);
            popup.SetActive(false);
            var script = popup.AddComponent<global::FacebookPopup>();
            Child("Text", popup.transform).AddComponent<TextMeshProUGUI>().text = "Connect to keep your progress safe";
            Button("ConnectButton", popup.transform, script, "Clicked");
            Button("CloseButton", popup.transform, popup.GetComponent<ClosePopup>(), "Close");
            Child("FacebookPopupButton", hud).AddComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(popup, "SetActive", "true");
            return popup;
        }

        /// <summary>Sets the house's settings popups into MetaGameManager's prefab fields.</summary>
        public static void SetPrefabs(MetaGameManager manager)
        {
            manager.userInfoPrefab = UserInfoPopup();
            manager.languagePrefab = LanguagePopup();
            manager.ratePrefab = RatePopup();
        }
    }
}
