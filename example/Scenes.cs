using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part: the menu (build index 0) and the game (index 1), made in code from the scripts
/// as the engine's scenes would hold them.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The layer numbers serve as bit positions in masks; for example, the cow mask is 1 &lt;&lt; 9
    /// = 512.
    /// </summary>
    public const int chicken_layer = 8;
    public const int cow_layer = 9;

    public static void Register()
    {
        // Call order fixes the build indexes: Menu is 0 and Game is 1. A repeat call replaces the
        // builders by name instead of adding scenes.
        SceneManager.AddScene("Menu", BuildMenu);
        SceneManager.AddScene("Game", BuildGame);
    }

    static void BuildMenu()
    {
        new GameObject().AddComponent<MainMenu>();
    }

    static void BuildGame()
    {
        var manager = new GameObject().AddComponent<GameManager>();
        manager.chicken_home = Make("chicken_home", 0, -12f, 0f, 1.5f, true, false).transform;
        manager.cow_home = Make("cow_home", 0, 12f, 0f, 1.5f, true, false).transform;
        // A radius of 0 gives no collider, so each prison is only a position.
        manager.chicken_prison = Make("Untagged", 0, 8f, 6.5f, 0f, false, false).transform;
        manager.cow_prison = Make("Untagged", 0, -8f, 6.5f, 0f, false, false).transform;
        // The panels start inactive, so Status lists none until the game shows them.
        manager.gameover = Panel();
        manager.chickens_win = Panel();
        manager.cows_win = Panel();

        manager.chickens = new List<Chicken>();
        manager.cows = new List<Cow>();
        for (int i = 0; i < 4; i++)
        {
            // i = 0..3 gives y = 4.5, 1.5, -1.5, -4.5; the cows repeat the same rows at x = 6.
            manager.chickens.Add(Make("chicken", chicken_layer, -6f, 4.5f - 3f * i, 0.5f, false, true)
                .AddComponent<Chicken>());
        }
        for (int i = 0; i < 4; i++)
        {
            manager.cows.Add(Make("cow", cow_layer, 6f, 4.5f - 3f * i, 0.5f, false, true).AddComponent<Cow>());
        }

        // The flags sit on the far side of each half; a scored flag parks at the back of its home.
        float[] flag_x = { 2f, 3f, 2.5f, 4f };
        // Corn i sits at (flag_x[i], flag_y[i]) and apple i at the mirrored x; for example, corn 2
        // is at (2.5, -5.5) and apple 2 at (-2.5, -5.5).
        float[] flag_y = { -1f, -3f, -5.5f, -6.5f };
        var corns = new List<Corn>();
        var apples = new List<Apple>();
        for (int i = 0; i < 4; i++)
        {
            var corn = Make("corn", 0, flag_x[i], flag_y[i], 0.5f, true, true).AddComponent<Corn>();
            // Parked corns stack at x = -13, just behind the chicken home at -12, with y = 1.05,
            // 0.35, -0.35, -1.05.
            corn.awarded_pos = new Vector3(-13f, 1.05f - 0.7f * i, 0f);
            corns.Add(corn);
            var apple = Make("apple", 0, -flag_x[i], flag_y[i], 0.5f, true, true).AddComponent<Apple>();
            apple.awarded_pos = new Vector3(13f, 1.05f - 0.7f * i, 0f);
            apples.Add(apple);
        }

        foreach (var chicken in manager.chickens)
        {
            // Each unit gets its own list holding the other three.
            chicken.fellow_chickens = manager.chickens.FindAll(other => other != chicken);
            // All chickens share this one list instance of corns.
            chicken.corns = corns;
            // The four slots run along y = 6.5 from x = 10.5 toward the centre in steps of 1.5;
            // the cow slots mirror them.
            chicken.prison_pos_a = new Vector3(10.5f, 6.5f, 0f);
            chicken.prison_pos_b = new Vector3(9f, 6.5f, 0f);
            chicken.prison_pos_c = new Vector3(7.5f, 6.5f, 0f);
            chicken.prison_pos_d = new Vector3(6f, 6.5f, 0f);
            chicken.cow_layer_mask = 1 << cow_layer;
            chicken.avoidance_range = 2.5f;
            chicken.avoidance_strength = 1f;
        }
        foreach (var cow in manager.cows)
        {
            cow.fellow_cows = manager.cows.FindAll(other => other != cow);
            cow.apples = apples;
            cow.prison_pos_a = new Vector3(-10.5f, 6.5f, 0f);
            cow.prison_pos_b = new Vector3(-9f, 6.5f, 0f);
            cow.prison_pos_c = new Vector3(-7.5f, 6.5f, 0f);
            cow.prison_pos_d = new Vector3(-6f, 6.5f, 0f);
            cow.chicken_layer_mask = 1 << chicken_layer;
            cow.avoidance_range = 2.5f;
            cow.avoidance_strength = 1f;
        }

        // Control starts on chicken 0, chosen from all four chickens; the indicator is a bare
        // object with only a transform.
        var player = new GameObject().AddComponent<PlayerController>();
        player.playable_chickens = manager.chickens.ToArray();
        player.player = manager.chickens[0];
        player.indicator = new GameObject();
    }

    static GameObject Make(string _tag, int _layer, float _x, float _y, float _radius, bool _trigger, bool _body)
    {
        var made = new GameObject();
        made.tag = _tag;
        made.layer = _layer;
        made.transform.position = new Vector3(_x, _y, 0f);
        // With no collider the object takes part in no contact or circle cast.
        if (_radius > 0f)
        {
            var collider = made.AddComponent<Collider2D>();
            collider.radius = _radius;
            collider.isTrigger = _trigger;
            made.AddComponent<SpriteRenderer>();
        }
        if (_body)
        {
            // The body starts Dynamic, so the physics step moves it by its velocity.
            made.AddComponent<Rigidbody2D>();
        }
        return made;
    }

    static GameObject Panel()
    {
        var panel = new GameObject();
        panel.SetActive(false);
        return panel;
    }
}
