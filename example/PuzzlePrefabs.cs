// The puzzle's prefabs: the letter brick, the answer tile, the after-puzzle popup, and the
// bonus-word progress and reward popups.
using TMPro;
using UnityEngine;
using static Example.Placeholders;

namespace Example
{
    public static class PuzzlePrefabs
    {
        static Sprite Square(float units)
        {
            int px = (int)(units * 100);
            return Sprite.Create(new Texture2D(px, px), new Rect(0, 0, px, px), new Vector2(0.5f, 0.5f));
        }

        /// <summary>A letter brick: a box the pointer's ray and the swipe line's trigger hit, its letter, shadow and stars.</summary>
        public static GameObject Brick()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                var brick = new GameObject("Brick");
                brick.AddComponent<BoxCollider>().size = new Vector3(0.9f, 0.9f, 0.9f);
                brick.AddComponent<Animator>();
                var letter = brick.AddComponent<BrickLetter>();
                letter.meshRenderer = brick.AddComponent<MeshRenderer>();
                letter.letterText = Child("Letter", brick.transform).AddComponent<TextMeshPro>();
                var shadow = Child("Shadow", brick.transform);
                shadow.AddComponent<BrickShadow>().shadowHeight = -4.5f;
                letter.shadows = new[] { shadow.AddComponent<SpriteRenderer>() };
                letter.shadows[0].sprite = Square(0.9f);
                Fill(letter);
                return brick;
            });
        }

        /// <summary>An answer tile: its square and the coin word's mark.</summary>
        public static GameObject AnswerTile()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                var tile = new GameObject("AnswerTile");
                var answer = tile.AddComponent<AnswerLetter>();
                answer.spriteRenderer = tile.AddComponent<SpriteRenderer>();
                answer.spriteRenderer.sprite = Square(1f);
                answer.bonusObject = Child("CoinMark", tile.transform);
                return tile;
            });
        }

        /// <summary>The level's result, with the continue button that lets the puzzle go on.</summary>
        public static RectTransform AfterPuzzlePopup()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                var popup = new GameObject("AfterPuzzlePopup", typeof(RectTransform));
                popup.AddComponent<Animator>().AddEvent("TriggerClose", 0.3f, "SetActiveFalse");
                popup.AddComponent<ClosePopup>();
                Child("Title", popup.transform).AddComponent<TextMeshProUGUI>();
                Child("Level", popup.transform).AddComponent<TextMeshProUGUI>();
                Child("Words", popup.transform).AddComponent<TextMeshProUGUI>();
                Child("ContinueButton", popup.transform).AddComponent<UnityEngine.UI.Button>();
                return (RectTransform)popup.transform;
            });
        }
    
        /// <summary>One bonus word added: the bar and its "n/max" count; it closes itself.</summary>
        public static RectTransform ExtraWordProgressPopup()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                var popup = new GameObject("ExtraWordProgressPopup", typeof(RectTransform));
                popup.AddComponent<Animator>().AddEvent("TriggerClose", 0.3f, "SetActiveFalse");
                popup.AddComponent<ClosePopup>();
                var progress = popup.AddComponent<ExtraWordProgress>();
                progress.barText = Child("Progress", popup.transform).AddComponent<TextMeshProUGUI>();
                progress.barMask = (RectTransform)Child("BarMask", popup.transform).transform;
                return (RectTransform)popup.transform;
            });
        }

        /// <summary>The bonus words' popup: the count, and at the maximum the coin to claim (the back button hides until then).</summary>
        public static RectTransform ExtraWordPopup()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                var popup = new GameObject("ExtraWordPopup", typeof(RectTransform));
                popup.AddComponent<Animator>().AddEvent("TriggerClose", 0.3f, "SetActiveFalse");
                var close = popup.AddComponent<ClosePopup>();
                var extra = popup.AddComponent<ExtraWord>();
                extra.barText = Child("Words", popup.transform).AddComponent<TextMeshProUGUI>();
                extra.barMask = (RectTransform)Child("BarMask", popup.transform).transform;
                extra.backButton = (RectTransform)Button("BackButton", popup.transform, close, "Close").transform;
                extra.claimCoin = Button("ClaimButton", popup.transform, extra, "ClaimReward").gameObject.AddComponent<Animator>();
                Fill(extra);
                return (RectTransform)popup.transform;
            });
        }
    }
}
