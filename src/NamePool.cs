/*
 * Holds male, female and last name lists as string arrays.
 */
using UnityEngine;

public class NamePool : ScriptableObject {
    public string[] MaleNames;
    public string[] FemaleNames;
    public string[] LastNames;
}
