// The main menu's language part: the level-download language selector (one button a language of the
// terms table, passing its code). LanguageChange's buttons (language with the server's locale) join
// here once RoomPopup, which LanguageChange resets, is in the build.
using I2.Loc;
using TMPro;
using UnityEngine;
using static Example.Placeholders;

namespace Example
{
    public static class LanguageParts
    {
        public static void Build(Transform parent)
        {
            var selector = Child("LanguageSelector", parent).AddComponent<LanguageSelector>();
            foreach (var language in LocalizationManager.GetAllLanguages())
            {
                string code = LocalizationManager.GetLanguageCode(language);
                var button = Child("Levels" + language, selector.transform).AddComponent<UnityEngine.UI.Button>();
                button.onClick.AddPersistentListener(selector, "ValueChanged", code);
                Child("Label", button.transform).AddComponent<TextMeshProUGUI>().text = "Levels in " + language;
            }
        }
    }
}
