/*
 * Serializable record pairing a Unity object with a use counter and the names it answers to.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class MemoryObject {
    public UnityEngine.Object memoryObject;
    public int uses;
    public List<string> objectNames = new List<string>();

    /// <summary>
    /// Case-sensitive ordinal scan; false for an empty list.
    /// </summary>
    public bool ContainsName(string name) {
        foreach (string s in objectNames) {
            if (s == name) {
                return true;
            }
        }

        return false;
    }
}
