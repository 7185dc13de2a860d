using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class EngineTests
    {
        public class Probe : MonoBehaviour
        {
            public static List<string> Calls = new List<string>();
            public Probe other;
            public GameObject child;
            void Awake() { Calls.Add("Awake " + (other != null)); }
            void Start() { Calls.Add("Start"); }
            void Update() { Calls.Add("Update"); }
            void OnDestroy() { Calls.Add("OnDestroy"); }
            public IEnumerator Wait(float seconds)
            {
                yield return new WaitForSeconds(seconds);
                Calls.Add("Waited " + Time.time.ToString("0.0"));
                yield return Nested();
                Calls.Add("After nested");
            }
            IEnumerator Nested() { yield return null; Calls.Add("Nested"); }
        }

        [Fact]
        public void MessagesFollowUnitysOrderAndDestroyEndsAtTheFrameEnd()
        {
            EnginePlayer.Reset();
            Probe.Calls.Clear();
            Probe probe;
            using (EnginePlayer.DeferAwake())
            {
                probe = new GameObject("a").AddComponent<Probe>();
                probe.other = probe;
            }
            EnginePlayer.Frame();
            Assert.Equal(new[] { "Awake True", "Start", "Update" }, Probe.Calls);
            Object.Destroy(probe.gameObject);
            Assert.True(probe != null);
            EnginePlayer.Frame();
            Assert.True(probe == null);
            Assert.False(probe);
            Assert.Equal("OnDestroy", Probe.Calls[Probe.Calls.Count - 1]);
        }

        [Fact]
        public void CoroutinesWaitSimulatedTimeAndStopWithTheirObject()
        {
            EnginePlayer.Reset();
            Probe.Calls.Clear();
            var probe = new GameObject("a").AddComponent<Probe>();
            probe.StartCoroutine(probe.Wait(1f));
            EnginePlayer.Run(0.9f);
            Assert.DoesNotContain(Probe.Calls, c => c.StartsWith("Waited"));
            EnginePlayer.Run(0.5f);
            Assert.Contains("Nested", Probe.Calls);
            Assert.Contains("After nested", Probe.Calls);

            Probe.Calls.Clear();
            probe.StartCoroutine(probe.Wait(1f));
            probe.gameObject.SetActive(false);
            EnginePlayer.Run(2f);
            Assert.DoesNotContain(Probe.Calls, c => c.StartsWith("Waited"));
        }

        [Fact]
        public void InstantiatePointsReferencesInsideTheCopyAtTheClones()
        {
            EnginePlayer.Reset();
            var outside = new GameObject("outside").AddComponent<Probe>();
            var prefab = EnginePlayer.BuildAsset(() =>
            {
                var root = new GameObject("root").AddComponent<Probe>();
                var child = new GameObject("child");
                child.transform.SetParent(root.transform);
                root.child = child;
                root.other = outside;
                return root;
            });
            var copy = Object.Instantiate(prefab);
            Assert.Equal("root(Clone)", copy.name);
            Assert.Same(copy.transform.GetChild(0).gameObject, copy.child);
            Assert.Same(outside, copy.other);
        }

        [Fact]
        public void PlayerPrefsPersistInTheDataFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "prefs-" + System.Guid.NewGuid().ToString("N"));
            PlayerPrefs.DataFolder = folder;
            PlayerPrefs.SetString("uid", "u1");
            PlayerPrefs.SetInt("n", 3);
            PlayerPrefs.Save();
            PlayerPrefs.DataFolder = folder;
            Assert.Equal("u1", PlayerPrefs.GetString("uid"));
            Assert.Equal(3, PlayerPrefs.GetInt("n"));
            Assert.Equal(7, PlayerPrefs.GetInt("missing", 7));
        }

        [Fact]
        public void TransformsComposeThroughParents()
        {
            EnginePlayer.Reset();
            var parent = new GameObject("p").transform;
            parent.position = new Vector3(10, 0, 0);
            parent.localScale = new Vector3(2, 2, 2);
            var child = new GameObject("c").transform;
            child.SetParent(parent, false);
            child.localPosition = new Vector3(1, 1, 0);
            Assert.Equal(new Vector3(12, 2, 0), child.position);
            child.position = new Vector3(10, 4, 0);
            Assert.Equal(new Vector3(0, 2, 0), child.localPosition);
        }
    }
}
