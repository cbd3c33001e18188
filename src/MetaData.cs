/*
 * Keeps the player's picked character on a singleton, where the first MetaData to wake becomes
 * Instance, and adds XP to PlayerPrefs.
 */
using UnityEngine;

public class MetaData : MonoBehaviour
{
    [System.Serializable]
    public class Character
    {
        public int MetaID;
        public GameObject Prefab;
    }

    public static MetaData Instance { get; private set; }

    /// <summary>
    /// The character the player has picked to place.
    /// </summary>
    public Character TempCharacter;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void AddXp(int Amount)
    {
        // An unset XP key reads as 0.
        PlayerPrefs.SetInt("XP", PlayerPrefs.GetInt("XP") + Amount);
    }
}
