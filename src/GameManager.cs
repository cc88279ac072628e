using PlatformerSaveSystem;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene-wide singleton for the debug switch, the player, the level timer and scene reloads.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    [Header("Debug")]
    [SerializeField] private bool debug;
    public bool Debug => debug;

    [Header("References")]
    public Menu menu;

    private GameObject player;

    /// <summary>
    /// The GameObject tagged "Player", looked up on first use and cached.
    /// </summary>
    public GameObject Player
    {
        get
        {
            if (player == null)
            {
                player = GameObject.FindGameObjectWithTag("Player");
            }
            return player;
        }
    }

    /// <summary>
    /// Seconds spent in the level, carried over scene reloads through the save file.
    /// </summary>
    public float LevelTimer { get; private set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }

    private void Start()
    {
        LevelTimer = SaveSystem.LoadTimer();
    }

    private void Update()
    {
        LevelTimer += Time.deltaTime;
    }

    public void ReloadScene()
    {
        SaveSystem.SaveTimer(LevelTimer);
        if (debug)
        {
            UnityEngine.Debug.Log($"Reloading scene, level timer saved: {LevelTimer}");
        }
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void PauseUnpause()
    {
        menu.PauseUnpause();
    }

    public void RevealUI()
    {
        menu.Reveal();
    }
}
