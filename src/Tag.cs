/*
 * Holds tag name constants and a helper that checks a component's GameObject against several tags.
 */
using UnityEngine;

public static class Tag
{
    public const string Player = "Player";
    public const string Enemy = "Enemy";
    public const string Environment = "Environment";
    public const string Block = "Block";
    public const string Ground = "Ground";
    public const string GPE = "GPE";
    public const string Wall = "Wall";
    public const string Robot = "Robot";

    /// <summary>
    /// Returns true at the first matching tag; an empty array returns false.
    /// </summary>
    public static bool CheckTag(Component other, string[] targetTags)
    {
        for (int i = 0; i < targetTags.Length; i++)
        {
            if (other.CompareTag(targetTags[i]))
            {
                return true;
            }
        }
        return false;
    }
}
