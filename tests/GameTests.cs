using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game's rules, played on the scenes that the example registers.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Opens the menu, then a fresh game, and runs its first frame.
    /// </summary>
    static GameManager StartGame()
    {
        Scenes.Register();
        // Axis values persist across tests, so they are zeroed here.
        Input.SetAxis("Horizontal", 0f);
        Input.SetAxis("Vertical", 0f);
        // Once an earlier test has opened a scene, a load waits for the end of the next frame,
        // hence the RunFrame after each load.
        SceneManager.LoadScene(0);
        Engine.RunFrame();
        SceneManager.LoadScene(1);
        // This frame runs the menu and builds the game at its end, sending Awake to the game's
        // behaviours; the next frame gives them Start and their first Update.
        Engine.RunFrame();
        Engine.RunFrame();
        return GameManager.instance;
    }

    static void Frames(int _count)
    {
        for (int i = 0; i < _count; i++)
        {
            Engine.RunFrame();
        }
    }

    static void RunUntil(System.Func<bool> _done)
    {
        // The cap of 5000 frames is 100 s of game time at 0.02 s per step, so a rule that never
        // happens fails the assert instead of hanging.
        for (int i = 0; i < 5000 && !_done(); i++)
        {
            Engine.RunFrame();
        }
        Assert.True(_done());
    }

    /// <summary>
    /// Puts the first on the second and runs the frame in which they touch.
    /// </summary>
    static void Touch(Component _mover, Component _target)
    {
        // Equal positions give distance 0, below any sum of radii, so the pair enters contact in
        // this frame unless it already touched on the last step.
        _mover.transform.position = _target.transform.position;
        Engine.RunFrame();
    }

    /// <summary>
    /// Puts the chicken on the cow half and a cow on it.
    /// </summary>
    static void Jail(GameManager _game, Chicken _chicken)
    {
        // x = 3 is on the cow half, where a cow's touch jails a chicken.
        _chicken.transform.position = new Vector3(3f, 0f, 0f);
        Touch(_game.cows[0], _chicken);
    }

    [Fact]
    public void Play_opens_the_game_and_quit_quits()
    {
        StartGame();
        SceneManager.LoadScene(0);
        Frames(1);
        var menu = Object.FindObjectOfType<MainMenu>();
        menu.QuitGame();
        Assert.True(Application.quit_requested);
        // Reset, because the static flag would otherwise leak into later tests.
        Application.quit_requested = false;

        menu.PlayGame();
        Frames(1);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(Object.FindObjectOfType<GameManager>());
    }

    [Fact]
    public void Chicken_bots_bring_a_corn_home_where_it_scores_and_parks()
    {
        var game = StartGame();
        RunUntil(() => game.GetCornCount() == 1);
        Frames(1);
        // Equals compares the floats exactly, so the corn must sit exactly at its parking spot.
        var parked = game.chickens[1].corns.Find(corn => corn.transform.position.Equals(corn.awarded_pos));
        Assert.NotNull(parked);
        Assert.True(parked.collected);
        Assert.Null(parked.chicken_ref);
        Assert.DoesNotContain(game.chickens, chicken => chicken.has_corn && chicken.collected_corn == parked);
    }

    [Fact]
    public void Cow_bots_bring_an_apple_home_where_it_scores_and_parks()
    {
        var game = StartGame();
        RunUntil(() => game.GetAppleCount() == 1);
        Frames(1);
        var parked = game.cows[0].apples.Find(apple => apple.transform.position.Equals(apple.awarded_pos));
        Assert.NotNull(parked);
        Assert.True(parked.collected);
        Assert.Null(parked.cow_ref);
        Assert.DoesNotContain(game.cows, cow => cow.has_apple && cow.collected_apple == parked);
    }

    [Fact]
    public void A_raider_touched_on_the_enemy_half_is_jailed_frozen_and_its_flag_goes_back()
    {
        var game = StartGame();
        var chicken = game.chickens[1];
        var cow = game.cows[1];
        var corn = chicken.corns[0];
        var apple = cow.apples[0];
        Vector3 corn_start = corn.transform.position;
        Vector3 apple_start = apple.transform.position;
        Touch(chicken, corn);
        Touch(cow, apple);
        Assert.True(chicken.has_corn && cow.has_apple);

        // The corn carrier is still at the corn's position on the cow half, while cows[2] comes
        // from its own half.
        Touch(game.cows[2], chicken);
        Touch(game.chickens[2], cow);
        Frames(10);
        Assert.Equal(Chicken.State.PRISON, chicken.current_state);
        Assert.Equal(Cow.State.PRISON, cow.current_state);
        Assert.Equal(chicken.prison_pos_a, chicken.transform.position);
        Assert.Equal(cow.prison_pos_a, cow.transform.position);
        Assert.Equal(RigidbodyType2D.Static, chicken.body.bodyType);
        Assert.False(chicken.has_corn || cow.has_apple || corn.collected || apple.collected);
        Assert.Equal(corn_start, corn.transform.position);
        Assert.Equal(apple_start, apple.transform.position);
        // The taggers stood on their own half.
        Assert.NotEqual(Cow.State.PRISON, game.cows[2].current_state);
        Assert.NotEqual(Chicken.State.PRISON, game.chickens[2].current_state);
    }

    [Fact]
    public void A_rescuer_frees_a_jailed_teammate_and_both_head_home()
    {
        var game = StartGame();
        var jailed = game.chickens[1];
        Jail(game, jailed);
        Frames(1);
        var rescuer = game.chickens[2];
        Assert.Equal(Chicken.State.RESCUE, rescuer.current_state);

        Touch(rescuer, jailed);
        Frames(1);
        Assert.Equal(Chicken.State.RETURN_HOME, jailed.current_state);
        Assert.Equal(Chicken.State.RETURN_HOME, rescuer.current_state);
        Assert.Equal(RigidbodyType2D.Dynamic, jailed.body.bodyType);
        Assert.True(jailed.body.velocity.x < 0f && rescuer.body.velocity.x < 0f);
    }

    [Fact]
    public void A_free_chicken_not_in_rescue_frees_no_one_but_the_player_does()
    {
        var game = StartGame();
        var jailed = game.chickens[1];
        Jail(game, jailed);
        // Forced out of RESCUE, this teammate's touch must leave the prisoner jailed.
        game.chickens[2].current_state = Chicken.State.GUARD;
        Touch(game.chickens[2], jailed);
        Assert.Equal(Chicken.State.PRISON, jailed.current_state);

        Touch(game.chickens[0], jailed);
        Assert.Equal(Chicken.State.RETURN_HOME, jailed.current_state);
        Assert.Equal(Chicken.State.RETURN_HOME, game.chickens[0].current_state);
    }

    [Fact]
    public void The_player_steers_switches_chickens_and_gets_no_input_while_jailed()
    {
        var game = StartGame();
        var control = Object.FindObjectOfType<PlayerController>();
        Input.SetAxis("Vertical", -1f);
        Frames(10);
        // Physics moves bodies before Update sets their velocity, so only nine of the ten frames
        // move the chicken: 9 × 0.02 s × 5 = 0.9, taking y from 4.5 to 3.6.
        Assert.Equal(3.6f, game.chickens[0].transform.position.y, 3);

        Input.PressKey(KeyCode.Alpha2);
        Frames(2);
        Assert.Same(game.chickens[1], control.player);
        Assert.False(game.chickens[0].player_controlled);
        Assert.NotEqual(Chicken.State.IDLE, game.chickens[0].current_state);
        // The indicator hangs 0.6 above the newly chosen chicken.
        Vector3 above = game.chickens[1].transform.position + new Vector3(0f, 0.6f, 0f);
        Assert.Equal(above, control.indicator.transform.position);

        Jail(game, game.chickens[1]);
        Input.SetAxis("Horizontal", 1f);
        Frames(10);
        Assert.Equal(game.chickens[1].prison_pos_a, game.chickens[1].transform.position);
        Assert.Equal(RigidbodyType2D.Static, game.chickens[1].body.bodyType);

        Touch(game.chickens[2], game.chickens[1]);
        Frames(10);
        Assert.True(game.chickens[1].transform.position.x > game.chickens[1].prison_pos_a.x);
    }

    [Fact]
    public void Four_flags_show_the_winner_and_game_over_and_pause()
    {
        var game = StartGame();
        // With no input the bots play on their own until the game pauses; the assertions record
        // that the cows reach four apples first.
        RunUntil(() => Time.timeScale == 0f);
        Assert.Equal(4, game.GetAppleCount());
        Assert.True(game.cows_win.activeSelf && game.gameover.activeSelf);
        Assert.False(game.chickens_win.activeSelf);
        Vector3 frozen = game.cows[0].transform.position;
        Frames(10);
        Assert.Equal(frozen, game.cows[0].transform.position);
    }

    [Fact]
    public void Escape_and_the_menu_button_leave_and_replay_starts_afresh()
    {
        var game = StartGame();
        for (int i = 0; i < 4; i++)
        {
            // Scoring directly reaches a finished game without playing it.
            game.AddCorn();
        }
        Frames(1);
        game.ReplayGame();
        Frames(1);
        var replay = GameManager.instance;
        Assert.NotSame(game, replay);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0, replay.GetCornCount() + replay.GetAppleCount());
        Assert.False(replay.gameover.activeSelf || replay.chickens_win.activeSelf);
        Vector3 start = replay.chickens[1].transform.position;
        Frames(5);
        Assert.NotEqual(start, replay.chickens[1].transform.position);

        Input.PressKey(KeyCode.Escape);
        Frames(1);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);

        // StartGame also works from the menu scene, so a second game can be opened here.
        StartGame().ReturnToMainMenu();
        Frames(1);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void A_free_chicken_raids_guards_or_rescues()
    {
        var game = StartGame();
        // By index at the start: chicken 0 is the player and IDLE, 1 raids, and 2 and 3 guard.
        Assert.Equal(new[] { Chicken.State.IDLE, Chicken.State.GET_FLAG, Chicken.State.GUARD, Chicken.State.GUARD },
            game.chickens.ConvertAll(chicken => chicken.current_state));

        Jail(game, game.chickens[1]);
        Frames(1);
        Assert.Equal(new[] { Chicken.State.IDLE, Chicken.State.PRISON, Chicken.State.RESCUE, Chicken.State.RESCUE },
            game.chickens.ConvertAll(chicken => chicken.current_state));
    }

    [Fact]
    public void Only_a_carrier_heading_home_stays_across_while_a_teammate_is()
    {
        var game = StartGame();
        var carrier = game.chickens[1];
        Touch(carrier, carrier.corns[0]);
        game.chickens[0].transform.position = new Vector3(1f, 3f, 0f);
        game.chickens[2].transform.position = new Vector3(1f, -3f, 0f);
        Input.SetAxis("Horizontal", 1f);
        Frames(1);
        // Both non-carriers end exactly at x = -0.1 on their own half, the player included despite
        // steering right.
        Assert.Equal(-0.1f, game.chickens[0].transform.position.x);
        Assert.Equal(-0.1f, game.chickens[2].transform.position.x);
        Assert.True(carrier.transform.position.x > 0f);
    }

    [Fact]
    public void Jailed_chickens_fill_the_prison_spots_in_order_and_four_lose()
    {
        var game = StartGame();
        // Jailing in the order 1, 2, 3, 0 shows that slots follow the order of capture, not the
        // list index.
        int[] order = { 1, 2, 3, 0 };
        var spots = new[] { game.chickens[0].prison_pos_a, game.chickens[0].prison_pos_b,
            game.chickens[0].prison_pos_c, game.chickens[0].prison_pos_d };
        for (int i = 0; i < 4; i++)
        {
            var chicken = game.chickens[order[i]];
            Jail(game, chicken);
            Assert.Equal(spots[i], chicken.transform.position);
        }
        Frames(1);
        Assert.True(game.cows_win.activeSelf && game.gameover.activeSelf);
        Assert.Equal(0f, Time.timeScale);
    }
}
