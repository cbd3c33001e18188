using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    public bool Sandbox;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Loads the next scene in build order: the next battle.
    /// </summary>
    public void TaskComplete()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }
    public void GameLoose(int SceneIndex)
    {
        SceneManager.LoadScene(SceneIndex);
    }
}
