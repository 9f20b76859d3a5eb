/*
 * Starts the game by loading the next scene in build order, or quits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
    public class MainMenu : MonoBehaviour
    {
        public void PlayGame()
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        }
            public void QuitGame()
            {
                Application.Quit();
            }
    }
