// The host's part: sets the settings, registers the scenes and the Resources prefabs, loads the
// first scene, and turns typed commands into what a player's input and Unity's player do.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Host
    {
        /// <summary>Points the game at the server and the data folder, registers the scenes and loads the first.</summary>
        public static void Start(string apiUrl, string dataFolder, string firstScene)
        {
            IxsavelWWW.API_URL = apiUrl.EndsWith("/") ? apiUrl : apiUrl + "/";
            PlayerPrefs.DataFolder = dataFolder;
            Scenes.Register();
            SceneManager.LoadNow(firstScene);
            EnginePlayer.RunUntilIdle();
        }

        /// <summary>Runs one typed command, then frames until every web request is answered and two more simulated seconds pass.</summary>
        public static string Command(string line)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            string result = "";
            switch (words[0])
            {
                case "wait":
                    EnginePlayer.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "look":
                    return Look();
                case "tap":
                case "hold":
                case "swipe":
                    var objects = words.Skip(1).Take(words[0] == "hold" ? 1 : words.Length).Select(Find).ToList();
                    int missing = objects.FindIndex(o => o == null);
                    if (objects.Count == 0 || missing >= 0) return "no active object " + (missing >= 0 ? words[missing + 1] : "named");
                    float seconds = words[0] == "hold" ? float.Parse(words[2], CultureInfo.InvariantCulture) : 0f;
                    if (objects[0].transform is RectTransform)
                    {
                        var overlay = Overlay(objects[0].transform);
                        if (overlay != null) return overlay.name + " blocks raycasts over " + words[1];
                        PressUI(objects[0], seconds);
                    }
                    else PressWorld(objects, seconds);
                    break;
                case "send":
                    var target = Find(words[1]);
                    if (target == null) return "no active object " + words[1];
                    var receiver = target.GetComponents<MonoBehaviour>().FirstOrDefault(c => c.GetType().GetMethod(words[2]) != null);
                    if (receiver == null) return "no method " + words[2] + " on " + words[1];
                    // As a button wired in the scene calls it: a persistent call, its argument converted to the method's parameter.
                    var call = new UnityEngine.Events.UnityEvent();
                    call.AddPersistentListener(receiver, words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
                    try { call.Invoke(); } catch (Exception ex) { Debug.LogException(ex); }
                    break;
                case "move":
                    // What moving an object in the editor's scene view does while the game plays.
                    var moved = Find(words[1]);
                    if (moved == null) return "no active object " + words[1];
                    moved.transform.position = new Vector3(float.Parse(words[2], CultureInfo.InvariantCulture),
                        float.Parse(words[3], CultureInfo.InvariantCulture), float.Parse(words[4], CultureInfo.InvariantCulture));
                    break;
                default:
                    return "commands: tap NAME | hold NAME SECONDS | swipe NAME NAME ... | send NAME METHOD [ARG] | move NAME X Y Z | wait SECONDS | look | quit";
            }
            EnginePlayer.RunUntilIdle();
            return result;
        }

        /// <summary>A UI press: the pointer events of the object (or the nearest parent handling them), a click when released.</summary>
        static void PressUI(GameObject target, float seconds)
        {
            var data = new PointerEventData(EventSystem.current) { position = new Vector2(Screen.width / 2f, Screen.height / 2f) };
            EventSystem.pointerOverObject = target;
            Handle<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            EnginePlayer.Run(Math.Max(seconds, EnginePlayer.FrameTime));
            Handle<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            Handle<IPointerClickHandler>(target, h => h.OnPointerClick(data));
            EventSystem.pointerOverObject = null;
        }
        static void Handle<T>(GameObject target, Action<T> call)
        {
            for (var t = target.transform; t != null; t = t.parent)
            {
                var handlers = t.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
                if (handlers.Count == 0) continue;
                foreach (var h in handlers)
                {
                    try { call(h); } catch (Exception ex) { Debug.LogException(ex); }
                }
                return;
            }
        }

        /// <summary>An active overlay over the whole canvas, drawn over the target, whose CanvasGroups let it block raycasts: Unity's raycast stops there.</summary>
        static GameObject Overlay(Transform target)
        {
            foreach (var group in UnityEngine.Object.FindObjectsOfType<CanvasGroup>())
            {
                var rect = group.transform as RectTransform;
                if (rect == null || rect.anchorMin != Vector2.zero || rect.anchorMax != Vector2.one || target.IsChildOf(rect) || !BlocksRaycasts(rect)) continue;
                var (over, under) = (rect.root.GetComponent<Canvas>(), target.root.GetComponent<Canvas>());
                if (rect.root == target.root ? string.CompareOrdinal(DrawOrder(rect), DrawOrder(target)) > 0 : over != null && under != null && over.sortingOrder > under.sortingOrder)
                    return rect.gameObject;
            }
            return null;
        }
        static bool BlocksRaycasts(Transform t)
        {
            for (; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>().Where(g => g.enabled))
                {
                    if (!g.blocksRaycasts) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
        /// <summary>Later siblings and children are drawn over earlier ones.</summary>
        static string DrawOrder(Transform t) { return t.parent == null ? "" : DrawOrder(t.parent) + (char)('0' + t.GetSiblingIndex()); }

        /// <summary>A world press at the first object's screen point, moved over the others, released after the given time.</summary>
        static void PressWorld(System.Collections.Generic.List<GameObject> objects, float seconds)
        {
            Input.Press(ScreenPoint(objects[0]));
            EnginePlayer.Frame();
            foreach (var o in objects.Skip(1))
            {
                Input.Move(ScreenPoint(o));
                EnginePlayer.Frame();
                EnginePlayer.Frame();
            }
            EnginePlayer.Run(seconds);
            Input.Release();
            EnginePlayer.Frame();
        }
        static Vector2 ScreenPoint(GameObject o)
        {
            var camera = Camera.main;
            return camera == null ? new Vector2(o.transform.position.x, o.transform.position.y) : (Vector2)camera.WorldToScreenPoint(o.transform.position);
        }

        /// <summary>The active object of that name, or of a Parent/Child path.</summary>
        public static GameObject Find(string path)
        {
            var parts = path.Split('/');
            foreach (var go in UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject))
            {
                if (go.name != parts[parts.Length - 1]) continue;
                var t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.name == parts[i];
                }
                if (match) return go;
            }
            return null;
        }

        /// <summary>The active screen: the scene, the open popups, what OnGUI drew and the visible texts.</summary>
        public static string Look()
        {
            var sb = new StringBuilder();
            sb.AppendLine("Scene: " + SceneManager.GetActiveScene().name);
            foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
                if (t.name.Replace("(Clone)", "").EndsWith("Popup") && !(t.GetComponent<CanvasGroup>() is CanvasGroup cg && cg.alpha == 0f)) sb.AppendLine("Popup: " + t.name);
            var buttons = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>().Select(b => b.name).ToList();
            if (buttons.Count > 0) sb.AppendLine("Buttons: " + string.Join(", ", buttons));
            var sprites = UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.enabled && r.transform.parent != null && r.transform.parent.parent != null)
                .Select(r => r.transform.parent.name + "/" + r.name).ToList();
            if (sprites.Count > 0) sb.AppendLine("World: " + string.Join(", ", sprites));
            if (NightAndDayController.Instance != null) sb.AppendLine("Time of day: " + NightAndDayController.Instance.ShownDayTime);
            foreach (var text in GUI.Shown) sb.AppendLine(text);
            // The puzzle: the crossword's cells row by row ('_' empty), and the swipeable letter bricks.
            var tiles = UnityEngine.Object.FindObjectsOfType<AnswerLetter>().Where(a => a.Alpha > 0f).ToList();
            foreach (var row in tiles.GroupBy(a => Mathf.RoundToInt(a.transform.localPosition.y)).OrderByDescending(g => g.Key))
            {
                int minX = tiles.Min(a => Mathf.RoundToInt(a.transform.localPosition.x));
                var cells = new string(' ', tiles.Max(a => Mathf.RoundToInt(a.transform.localPosition.x)) - minX + 1).ToCharArray();
                foreach (var a in row) cells[Mathf.RoundToInt(a.transform.localPosition.x) - minX] = a.brickLetter != null ? a.brickLetter.Letter : '_';
                sb.AppendLine("Row: " + new string(cells).TrimEnd());
            }
            var bricks = UnityEngine.Object.FindObjectsOfType<BrickLetter>().Where(b => b.canCollideWithLine && b.Alpha > 0f).OrderBy(b => b.name).Select(b => b.name + "=" + b.Letter).ToList();
            if (bricks.Count > 0) sb.AppendLine("Letters: " + string.Join(" ", bricks));
            // The samples: the face HighlightNearestFace colours, and whether TestSpriteCull's sprite is loaded.
            foreach (var h in UnityEngine.Object.FindObjectsOfType<HighlightNearestFace>())
                foreach (var plane in UnityEngine.Object.FindObjectsOfType<ProBuilder2.Common.pb_Object>())
                    sb.AppendLine(h.name + " at " + h.transform.position + ": face " + Array.FindIndex(plane.faces, f => f.color.Equals(Color.blue)) + " blue");
            foreach (var c in UnityEngine.Object.FindObjectsOfType<TestSpriteCull>())
                sb.AppendLine(c.name + ": " + c.spriteRenderer.name + " at " + c.spriteRenderer.transform.position + (c.spriteRenderer.sprite != null ? " loaded" : " unloaded"));
            foreach (var text in UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>())
                if (!string.IsNullOrEmpty(text.text) && text.GetComponentInParent<BrickLetter>() == null) sb.AppendLine(text.name + ": " + text.text);
            return sb.ToString().TrimEnd();
        }
    }
}
