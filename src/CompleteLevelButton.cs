/*
 * Declares a MonoBehaviour with no members, so attaching it adds no behaviour.
 */
using System.Net.Mime;

using UnityEngine;
using UnityEngine.SceneManagement;


public class CompleteLevelButton : MonoBehaviour {
}
