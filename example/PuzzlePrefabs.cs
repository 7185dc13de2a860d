// The puzzle's prefabs: the letter brick, the answer tile and the after-puzzle popup.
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
    }
}
