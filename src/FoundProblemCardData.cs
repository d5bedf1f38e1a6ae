/*
 * Pairs a localization key with a colour for each spread entry and each severity entry.
 */
using UnityEngine;

public class FoundProblemCardData : ScriptableObject {
    public Spread[] Spreads;
    public Severity[] Severitys;

    [System.Serializable]
    public class Spread {
        public string LocKey;
        public Color Color;
    }

    [System.Serializable]
    public class Severity {
        public string LocKey;
        public Color Color;
    }
}
