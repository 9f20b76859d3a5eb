using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the scenes from typed commands, one a line, and prints what the screen would show.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        // No scene is open yet, so this load builds the menu immediately, and the first command
        // already finds MainMenu.
        SceneManager.LoadScene(0);
        string line;
        while (!Application.quit_requested && (line = System.Console.ReadLine()) != null)
        {
            // RemoveEmptyEntries folds repeated spaces, and a blank line gives zero words, so it
            // is skipped without the error message.
            string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 0 && !Command(words))
            {
                System.Console.WriteLine("cannot read: " + line);
            }
        }
    }

    static bool Command(string[] _words)
    {
        // Both lookups give null when their scene is not open, so for example "click replay" typed
        // in the menu matches no branch and is reported as unreadable.
        var menu = Object.FindObjectOfType<MainMenu>();
        var manager = Object.FindObjectOfType<GameManager>();
        // Rejoining with single spaces lets "click   play" match as well.
        string command = string.Join(" ", _words);
        if (command == "click play" && menu != null)
        {
            menu.PlayGame();
        }
        else if (command == "click quit" && menu != null)
        {
            menu.QuitGame();
        }
        else if (command == "click replay" && manager != null)
        {
            manager.ReplayGame();
        }
        else if (command == "click menu" && manager != null)
        {
            manager.ReturnToMainMenu();
        }
        else if (_words[0] == "key" && _words.Length == 2 && System.Enum.TryParse(_words[1], out KeyCode key)
            && System.Enum.IsDefined(key))
        {
            // Enum.TryParse also turns digit strings into KeyCode values, and IsDefined drops the
            // ones that name no member, such as "7". The press is cleared at the end of the next
            // frame.
            Input.PressKey(key);
        }
        else if (_words[0] == "axis" && _words.Length == 3 && Number(_words[1], out float horizontal)
            && Number(_words[2], out float vertical))
        {
            // Axis values persist, so steering continues until "axis 0 0" is given.
            Input.SetAxis("Horizontal", horizontal);
            Input.SetAxis("Vertical", vertical);
        }
        else if (_words[0] == "run" && _words.Length == 2 && int.TryParse(_words[1], out int frames))
        {
            // Zero or a negative count runs no frames but still prints the status.
            for (int i = 0; i < frames; i++)
            {
                Engine.RunFrame();
            }
            System.Console.WriteLine(Status());
        }
        else
        {
            return false;
        }
        return true;
    }

    static bool Number(string _word, out float _value)
    {
        // The invariant culture makes "0.5" parse the same under any system locale.
        return float.TryParse(_word, NumberStyles.Float, CultureInfo.InvariantCulture, out _value);
    }

    /// <summary>
    /// The scene, frame, clock, scores, the panels shown and every chicken and cow.
    /// </summary>
    public static string Status()
    {
        // The "time" field shows Time.timeScale, not elapsed time.
        string status = string.Format(CultureInfo.InvariantCulture, "{0} frame {1} time {2}",
            SceneManager.GetActiveScene().name, Time.frameCount, Time.timeScale);
        var manager = Object.FindObjectOfType<GameManager>();
        // The menu scene has no GameManager, so it reports only scene, frame and scale.
        if (manager == null)
        {
            return status;
        }
        var panels = new List<string>();
        if (manager.gameover.activeSelf)
        {
            panels.Add("gameover");
        }
        if (manager.chickens_win.activeSelf)
        {
            panels.Add("chickens_win");
        }
        if (manager.cows_win.activeSelf)
        {
            panels.Add("cows_win");
        }
        // The player number is the 1-based index in the chickens list, so a chicken missing from
        // the list prints 0 (IndexOf gives -1).
        var player = Object.FindObjectOfType<PlayerController>().player;
        status += string.Format(" corn {0} apple {1} panels [{2}] player {3}", manager.GetCornCount(),
            manager.GetAppleCount(), string.Join(" ", panels), manager.chickens.IndexOf(player) + 1);
        // Exactly four of each is assumed, matching what Scenes.BuildGame makes.
        for (int i = 0; i < 4; i++)
        {
            var chicken = manager.chickens[i];
            var cow = manager.cows[i];
            status += "\n  chicken " + (i + 1) + " " + Unit(chicken.current_state.ToString(), chicken.transform,
                chicken.has_corn ? " corn" : "");
            status += "   cow " + (i + 1) + " " + Unit(cow.current_state.ToString(), cow.transform,
                cow.has_apple ? " apple" : "");
        }
        return status;
    }

    static string Unit(string _state, Transform _transform, string _flag)
    {
        // The state is left-aligned in 11 characters and the flag is padded to 6, so rows line up.
        // For example, "GET_FLAG" gains three spaces, and " corn" gains one.
        return string.Format(CultureInfo.InvariantCulture, "{0,-11} ({1:0.0}, {2:0.0}){3,-6}", _state,
            _transform.position.x, _transform.position.y, _flag);
    }
}
