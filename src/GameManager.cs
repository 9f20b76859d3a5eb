/*
 * Holds both teams' scores and ends the match. Other code raises the corn and apple counts through
 * AddCorn and AddApple, and each frame Update runs CheckForWin. CheckForWin shows the winner and
 * game-over panels and sets time scale to zero when a side reaches flags_to_win or has four
 * members in PRISON state. ReplayGame and ReturnToMainMenu set time scale back to one before
 * loading a scene, since PauseGame leaves it at zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    public int flags_to_win = 4;
    public List<Chicken> chickens;
    public Transform chicken_prison;
    public Transform chicken_base;
    public Transform chicken_home;
    [HideInInspector]
    public Chicken player_ref;

    public List<Cow> cows;
    public Transform cow_prison;
    public Transform cow_base;
    public Transform cow_home;
    private int chicken_collected_flags;
    private int cow_collected_flags;

    public GameObject gameover;
    public GameObject chickens_win;
    public GameObject cows_win;

    private void Awake() 
    {
        // Only the first manager to wake becomes the shared instance, and later ones leave it as
        // it is.
        if (instance == null)
        {
            instance = this;
        }  

        // Time scale carries over between scene loads, so a scene entered after a pause starts
        // running again here.
        Time.timeScale = 1f;
    }
    public void AddApple()
    {
        cow_collected_flags++;
    }
    public int GetAppleCount()
    {
        return cow_collected_flags;
    }

    public void AddCorn()
    {
        chicken_collected_flags++;
    }

    public int GetCornCount()
    {
        return chicken_collected_flags;
    }
    public void CheckForWin()
    {
        if (GetCornCount() >= flags_to_win)
        {
            chickens_win.SetActive(true);
            gameover.SetActive(true);
            PauseGame();
        }
        if (GetAppleCount() >= flags_to_win)
        {
            cows_win.SetActive(true);
            gameover.SetActive(true);
            PauseGame();
        }
        // Four cows in prison also gives the win to the chickens, and this count is fixed at 4
        // rather than tied to flags_to_win.
        if (cows.FindAll(cow => cow.current_state == Cow.State.PRISON).Count >= 4)
        {
            chickens_win.SetActive(true);
            gameover.SetActive(true);
            PauseGame();
        }
        if (chickens.FindAll(chicken => chicken.current_state == Chicken.State.PRISON).Count >= 4)
        {
            cows_win.SetActive(true);
            gameover.SetActive(true);
            PauseGame();
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape loads the scene one build index earlier, the same target that
            // ReturnToMainMenu uses.
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1);
        }

        CheckForWin();
    }
    public void ReplayGame()
    {
        ResumeGame();
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void ReturnToMainMenu()
    {
        ResumeGame();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1);
    }

    public void PauseGame()
    {
        Time.timeScale = 0f;
    }

    public void ResumeGame()
    {
        Time.timeScale = 1f;
    }
}
