// The main menu's language part: the level-download language selector (one button a language of the
// terms table, passing its code) and LanguageChange's buttons (the game's language with the server's
// locale; the change rebuilds the room collection and restarts from the splash).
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

            // The game's language with the server's locale: its LocaleID is the language's column (1, 2...).
            var languages = LocalizationManager.GetAllLanguages();
            for (int i = 0; i < languages.Count; i++)
            {
                var change = Child("Language" + languages[i], parent).AddComponent<LanguageChange>();
                change.language = languages[i];
                change.localeID = i + 1;
                change.gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(change, "preChangeLanguage");
                Child("Label", change.transform).AddComponent<TextMeshProUGUI>().text = languages[i];
            }
        }
    }
}
