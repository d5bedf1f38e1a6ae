/*
 * Holds one ambient tint colour, which is white unless set.
 */
using UnityEngine;

public class SeasonColors : ScriptableObject {
    public Color AmbientTint = Color.white;
}
