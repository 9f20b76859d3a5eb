/*
 * Gives keyboard control of one chicken from playable_chickens. Keys 1 to 4 pick indexes 0 to 3.
 * Each frame the input axes set the held chicken's velocity, the same half-field clamp as
 * Chicken.Update is applied, and the indicator is placed above it. Chicken.Update skips its own
 * logic while player_controlled is set, so the held chicken's driven movement outside prison comes
 * from here.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public Chicken[] playable_chickens;
    public Chicken player;
    public GameObject indicator;

    void Start()
    {
        // The chicken assigned to player starts held, and the rest run their AI.
        player.player_controlled = true;
    }

    void SwitchChicken(int _index)
    {
        // The previous chicken is released first, so it returns to its AI on its next Update.
        // GameManager.player_ref is kept in step.
        player.player_controlled = false;
        player = playable_chickens[_index];
        player.player_controlled = true;
        GameManager.instance.player_ref = player;
    }

    void Movement()
    {
        // Each axis ranges from -1 to 1, so full diagonal input gives a magnitude of about 1.41
        // times speed.
        Vector2 direction = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
        // Reads last frame's velocity, before this frame's input is applied.
        if (player.GetComponent<Rigidbody2D>().velocity.x < 0)
        {
            player.look_dir.flipX = true;
        }
        else
        {
            player.look_dir.flipX = false;
        }

        // A jailed player gets no input. Its own Update then runs the prison branch, which keeps
        // it Static. Once free it is set Dynamic here, since its tree never runs ReturnHome.
        if (player.current_state != Chicken.State.PRISON)
        {
            player.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
            player.GetComponent<Rigidbody2D>().velocity = direction * player.speed;

            int chickens_across = player.fellow_chickens.FindAll(chicken =>
            chicken.transform.position.x > 0f && chicken.current_state != Chicken.State.PRISON).Count;

            // While a teammate is across, the held chicken also stays on its half, unless it is
            // heading home.
            if (chickens_across > 0 && player.current_state != Chicken.State.RETURN_HOME)
            {
                float min_x = -13.4f;
                float max_x = -0.1f;
                float min_y = -7.4f;
                float max_y = 7.4f;
                Vector2 clamped_position = player.GetComponent<Rigidbody2D>().position;
                clamped_position.x = Mathf.Clamp(clamped_position.x, min_x, max_x);
                clamped_position.y = Mathf.Clamp(clamped_position.y, min_y, max_y);
                player.GetComponent<Rigidbody2D>().position = clamped_position;
            }
            else
            {
                float min_x = -13.4f;
                float max_x = 13.4f;
                float min_y = -7.4f;
                float max_y = 7.4f;
                Vector2 clamped_position = player.GetComponent<Rigidbody2D>().position;
                clamped_position.x = Mathf.Clamp(clamped_position.x, min_x, max_x);
                clamped_position.y = Mathf.Clamp(clamped_position.y, min_y, max_y);
                player.GetComponent<Rigidbody2D>().position = clamped_position;
            }
        }
        // The indicator sits 0.6 units above the held chicken, whether it is jailed or not.
        Vector2 ind_pos = new Vector2(player.transform.position.x, player.transform.position.y + 0.6f);
        indicator.transform.position = ind_pos;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            SwitchChicken(0);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            SwitchChicken(1);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            SwitchChicken(2);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            SwitchChicken(3);
        }

        // Runs after any switch, so the newly held chicken moves this frame.
        Movement();
    }
}
