// The scene builders: short code that creates each scene's root objects with their components and
// sets the references a Unity scene would hold; every other engine reference gets a placeholder.
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using static Example.Placeholders;

namespace Example
{
    public static class Scenes
    {
        public static void Register()
        {
            SceneManager.Register("BackendTest", BackendTest);
            SceneManager.Register("FirstSplash", FirstSplash);
            SceneManager.Register("LoadingScene", LoadingScene);
            SceneManager.Register("MainMenu", MainMenuScene.Build);
            SceneManager.Register("Samples", SamplesScene.Build);
            SceneManager.Register("WorkWithHouseScene", HouseScene.Build);
            SceneManager.Register("Scenes/Puzzles/Crossword", PuzzleScene.Build);
        }

        /// <summary>The backend test screen, with the achievements it reports to and the meta game's owner, whose currency the to-do completion reads.</summary>
        static void BackendTest()
        {
            var test = new GameObject("BackendTest");
            test.AddComponent<AchievementsManager>();
            test.AddComponent<BackendTest>();
            var meta = new GameObject("MetaGameManager");
            meta.AddComponent<MetaGameCurrency>();
            meta.AddComponent<MetaGameOnboarding>();
            meta.AddComponent<MetaGameManager>();
        }

        /// <summary>The splash: its logo animation ends in LoadMain; the consent, no-internet and force-update popups wait inactive.</summary>
        static void FirstSplash()
        {
            var sound = new GameObject("FirstSplashSound").AddComponent<FirstSplashSoundScript>();
            sound.SplashSound = sound.gameObject.AddComponent<AudioSource>();
            sound.SplashSound.playOnAwake = false;
            sound.SplashSound.clip = AudioClip.Create("SplashSound", 2.5f);
            Fill(sound);
            Fill(new GameObject("AudioHandler").AddComponent<AudioHandler>());

            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();

            var gdpr = Child("GDPRPopup", canvas.transform).AddComponent<GDPRPopup>();
            gdpr.gameObject.AddComponent<Animator>();
            Button("FirstToggle", gdpr.transform, gdpr, "ToggleFirst");
            Button("SecondToggle", gdpr.transform, gdpr, "ToggleSecond");
            Button("OkButton", gdpr.transform, gdpr, "ClickedOkey");
            Button("ReadMoreButton", gdpr.transform, gdpr, "ClickedReadMore");
            Fill(gdpr);
            gdpr.firstToggleOff.SetActive(false);
            gdpr.secondToggleOff.SetActive(false);
            gdpr.firstHand.alpha = gdpr.secondHand.alpha = 0f;
            gdpr.gameObject.SetActive(false);

            var internet = Child("SplashInternetPopup", canvas.transform).AddComponent<SplashInternetPopup>();
            Button("RestartButton", internet.transform, internet, "PressedRestart");
            internet.gameObject.SetActive(false);

            var update = Child("ForceUpdatePopup", canvas.transform).AddComponent<ForceUpdatePopup>();
            Button("UpdateButton", update.transform, update, "UpdateClicked");
            update.gameObject.SetActive(false);

            var splash = Child("Splash", canvas.transform);
            var script = splash.AddComponent<SplashScript>();
            script.gdprPopup = gdpr;
            gdpr.splashScript = script;
            script.internetPopup = internet.gameObject;
            script.forceUpdatePopup = update;
            splash.AddComponent<FirstSplashScript>().splashScreen = script;
            splash.AddComponent<Animator>().AddEvent("", 1.5f, "LoadMain");
        }

        /// <summary>Emma's dialogue overlay, inactive until the game makes her talk; a tap on it continues.</summary>
        internal static void EmmaPopup(PopupHandler popups)
        {
            var go = Child("EmmaPopup", popups.transform);
            var text = Child("SpeechText", go.transform);
            text.AddComponent<TextMeshProUGUI>();
            text.AddComponent<AudioSource>();
            text.AddComponent<TextMeshProWriter>();
            var popup = go.AddComponent<EmmaPopup>();
            popup.speechText = text.GetComponent<TextMeshProUGUI>();
            popup.layoutButton = go.AddComponent<UnityEngine.UI.Button>();
            popup.layoutButton.onClick.AddPersistentListener(popup, "Continue");
            popup.dialogueObject = Child("Dialogue", go.transform);
            popup.dialogueObject.AddComponent<CanvasGroup>();
            Fill(popup);
            go.SetActive(false);
            popups.EmmaPopup = go;
        }

        /// <summary>The canvas that PopupHandler opens popups on, over the HUD, with its loading overlay.</summary>
        internal static PopupHandler PopupCanvas()
        {
            var popups = new GameObject("PopupCanvas", typeof(RectTransform)).AddComponent<PopupHandler>();
            popups.gameObject.AddComponent<Canvas>().sortingOrder = 1;
            popups.loadingPopup = Child("LoadingPopup", popups.transform);
            foreach (var part in new[] { "Quote", "Background", "Spinner" }) Child(part, popups.loadingPopup.transform);
            popups.loadingPopup.SetActive(false);
            return popups;
        }

        /// <summary>The loading curtain with its quote, kept over a scene change.</summary>
        static void LoadingScene()
        {
            var loading = new GameObject("LoadingScene", typeof(RectTransform)).AddComponent<LoadingHandler>();
            var quote = Child("quote", loading.transform).AddComponent<QuoteRandomizer>();
            loading.quote = quote.gameObject;
            Fill(quote);
            Fill(loading);
        }
    }
}
