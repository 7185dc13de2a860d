// The one helper that gives every unset engine-type reference of a component a blank placeholder,
// as a scene's art and child objects would fill them: a child object named after the field for
// objects and components, blank sprites, textures, clips, materials and mixers for assets.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using Object = UnityEngine.Object;

namespace Example
{
    public static class Placeholders
    {
        /// <summary>Fills the component's unset engine references; references to the game's own components stay for the scene to set.</summary>
        public static T Fill<T>(T component) where T : Component
        {
            for (var type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!typeof(Object).IsAssignableFrom(f.FieldType) || f.GetValue(component) as Object != null) continue;
                    var value = Make(f.FieldType, f.Name, component.transform);
                    if (value != null) f.SetValue(component, value);
                }
            return component;
        }

        static Object Make(Type type, string name, Transform parent)
        {
            if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(1, 1);
            if (type == typeof(AudioClip)) return AudioClip.Create(name, 0.5f);
            if (type == typeof(Material)) return new Material(Shader.Find("Sprites/Default"));
            if (type == typeof(AudioMixer)) return new AudioMixer { name = name };
            if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return null;
            if (type.IsAbstract || typeof(Component).IsAssignableFrom(type) && type.Assembly != typeof(Object).Assembly) return null;
            var go = Child(name, parent);
            if (type == typeof(GameObject)) return go;
            if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
            return go.AddComponent(type);
        }

        /// <summary>A child object, with a RectTransform under UI parents.</summary>
        public static GameObject Child(string name, Transform parent)
        {
            var go = parent is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>A UI button under the parent whose click calls the method on the target, as a scene wires it.</summary>
        public static UnityEngine.UI.Button Button(string name, Transform parent, Object target, string method)
        {
            var button = Child(name, parent).AddComponent<UnityEngine.UI.Button>();
            button.onClick.AddPersistentListener(target, method);
            return button;
        }
    }
}
