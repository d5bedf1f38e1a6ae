/*
 * Looks up sprites by name in a serialized list with a linear scan, returning the first match, or
 * null when no entry has that name.
 */
using UnityEngine;
using System;

public class SpriteDictionary : ScriptableObject {
  [SerializeField] private Item[] items;

  [System.Serializable]
  private struct Item {
    public string Name;
    public Sprite Sprite;
  }

  public Sprite GetSpriteByName(string name) {
    for (int i = 0; i < items.Length; ++i) {
      if (items[i].Name == name) {
        return items[i].Sprite;
      }
    }
    return null;
  }
}
