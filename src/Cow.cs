/*
 * Mirrors the chicken logic for the cow team, whose home half is x > 0, with no player control.
 * Each frame Update clamps the cow, UpdateState picks RESCUE, GET_FLAG or GUARD from the states in
 * fellow_cows, and a selector of state-gated sequences runs one action node that sets go_to_pos
 * and velocity. Touching a chicken while on the chickens' half (x < 0) jails the cow and sends any
 * carried apple back. Touching a jailed teammate while in RESCUE frees both. Apple pickup and the
 * cow_home trigger drive RETURN_HOME and scoring through GameManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class Cow : MonoBehaviour
{
    public enum State { IDLE, GET_FLAG, RETURN_HOME, RESCUE, PRISON, GUARD}

    /// <summary>
    /// PRISON, GET_FLAG and RETURN_HOME persist until a collision or trigger changes them.
    /// </summary>
    public State current_state;
    private CowNode root_node;

    [HideInInspector] public Transform go_to_pos;
    [HideInInspector] public Rigidbody2D body;
    [HideInInspector] public SpriteRenderer look_dir;

    /// <summary>
    /// Jail slots, chosen by the number of teammates already jailed at capture.
    /// </summary>
    public Vector3 prison_pos_a;
    public Vector3 prison_pos_b;
    public Vector3 prison_pos_c;
    public Vector3 prison_pos_d;

    /// <summary>
    /// Set together with collected_apple on pickup. Scoring at home clears only this flag.
    /// </summary>
    [HideInInspector] public bool has_apple;
    public List<Apple> apples;
    [HideInInspector] public Apple collected_apple;
    /// <summary>
    /// Read each frame to count jailed, fetching and crossed teammates.
    /// </summary>
    public List<Cow> fellow_cows;

    public LayerMask chicken_layer_mask;
    public float avoidance_strength;
    public float avoidance_range;

    public float speed = 5.0f;

    void Start()
    {
        body = GetComponent<Rigidbody2D>();
        look_dir = GetComponent<SpriteRenderer>();

        root_node =
            new CowSelector(new List<CowNode> {
                new CowSequence(new List<CowNode> { new CowIsInState(State.PRISON), new CowPrison() }),
                new CowSequence(new List<CowNode> { new CowIsInState(State.GET_FLAG), new CowGetFlag() }),
                new CowSequence(new List<CowNode> { new CowIsInState(State.RETURN_HOME), new CowReturnHome() }),
                new CowSequence(new List<CowNode> { new CowIsInState(State.RESCUE), new CowRescue() }),
                new CowSequence(new List<CowNode> { new CowIsInState(State.GUARD), new CowGuard() }),
                new CowIdle()
            });
    }

    void Update()
    {
        if(body.velocity.x < 0)
        {
            look_dir.flipX = true;
        }
        else
        {
            look_dir.flipX = false;
        }

        // Counts free teammates that are past the centre line on the chickens' half.
        int cows_across = fellow_cows.FindAll(cow => cow.transform.position.x < 0f && cow.current_state != State.PRISON).Count;
        // While a teammate is across, the cow is held on its own half, from 0.1 to 13.4. A cow
        // heading home is exempt so it can cross back.
        if(cows_across > 0 && current_state != State.PRISON && current_state != State.RETURN_HOME)
        {
            float min_x = 0.1f;
            float max_x = 13.4f;
            float min_y = -7.4f;
            float max_y = 7.4f;
            Vector2 clamped_position = body.position;
            clamped_position.x = Mathf.Clamp(clamped_position.x, min_x, max_x);
            clamped_position.y = Mathf.Clamp(clamped_position.y, min_y, max_y);
            body.position = clamped_position;
        }
        else
        {
            // Covers the whole field: x from -13.4 to 13.4 and y from -7.4 to 7.4.
            float min_x = -13.4f;
            float max_x = 13.4f;
            float min_y = -7.4f;
            float max_y = 7.4f;
            Vector2 clamped_position = body.position;
            clamped_position.x = Mathf.Clamp(clamped_position.x, min_x, max_x);
            clamped_position.y = Mathf.Clamp(clamped_position.y, min_y, max_y);
            body.position = clamped_position;
        }

        UpdateState(); 

        root_node.Execute(this);
    }

    private void UpdateState()
    {
        // Only IDLE, RESCUE and GUARD are decided again each frame.
        if (current_state == State.PRISON
            || current_state == State.GET_FLAG
            || current_state == State.RETURN_HOME)
        {
            return;
        }

        int prison_count = fellow_cows.FindAll(cow => cow.current_state == State.PRISON).Count;
        int flag_count = fellow_cows.FindAll(cow => cow.current_state == State.GET_FLAG).Count;
        int cows_across = fellow_cows.FindAll(cow =>
            cow.transform.position.x < 0f && cow.current_state != State.PRISON).Count;

        // Rescue comes first, then fetch, then guard. With 2 jailed, 0 fetching and 0 across the
        // result is RESCUE. With 1 fetching the result is GUARD whatever the other counts are.
        if (prison_count > 0 && flag_count == 0 && cows_across == 0)
        {
            current_state = State.RESCUE;
            return;
        }
        if (flag_count == 0 && cows_across == 0)
        {
            current_state = State.GET_FLAG;
            return;
        }

        current_state = State.GUARD;
        return;


    }

    public void SetGoToPosition(Transform _position)
    {
        go_to_pos = _position;
    }

    public void MoveToTarget()
    {
        if (go_to_pos != null)
        {
            Vector3 avoidanceDirection = CalculateAvoidanceDirection();
            // Blends the unit vector to the target with the unit push away from chickens, then
            // normalizes. A target due left (-1,0) with a push due down (0,-1) gives about
            // (-0.71,-0.71) before speed is applied.
            Vector3 direction = ((go_to_pos.position - transform.position).normalized + avoidanceDirection).normalized;
            body.velocity = direction * speed;
        }
        else
        {
            // A null target, such as all apples taken or no intruding chicken, stops the cow.
            body.velocity = Vector2.zero;
        }
    }

    private Vector3 CalculateAvoidanceDirection()
    {
        Vector3 avoidanceDir = Vector3.zero;

        // The cow only dodges near or past the centre line, at x < 0.5.
        if (body.position.x < 0.5f)
        {
            // With a zero direction and distance, this reports the chickens overlapping a circle
            // of avoidance_range around the cow.
            RaycastHit2D[] hits = Physics2D.CircleCastAll(transform.position, avoidance_range, Vector2.zero, 0, chicken_layer_mask);

            foreach (var hit in hits)
            {
                Vector3 awayFromObstacle = (transform.position - hit.transform.position).normalized;
                avoidanceDir += awayFromObstacle * avoidance_strength;
            }
        }

        // No hits leave a zero vector, so only the target direction counts.
        return avoidanceDir.normalized;
    }

    /// <summary>
    /// Returns the nearest apple not yet collected, or null if there is none.
    /// </summary>
    public Transform FindClosestApple()
    {
        Transform closest = null;
        float closestDistance = Mathf.Infinity;

        foreach (var apple in apples)
        {
            if (!apple.collected)
            {
                float dist = Vector3.Distance(apple.transform.position, transform.position);
                if (dist < closestDistance)
                {
                    closest = apple.transform;
                    closestDistance = dist;
                }
            }
        }

        return closest;
    }

    /// <summary>
    /// Returns the nearest jailed teammate, or null when none is jailed.
    /// </summary>
    public Transform FindClosestCowInPrison()
    {
        Transform closest = null;
        float closestDistance = Mathf.Infinity;

        foreach (var cow in fellow_cows)
        {
            if (cow.current_state == State.PRISON)
            {
                float dist = Vector3.Distance(cow.transform.position, transform.position);
                if (dist < closestDistance)
                {
                    closest = cow.transform;
                    closestDistance = dist;
                }
            }
        }

        return closest;
    }

    /// <summary>
    /// Returns the nearest free chicken on the cows' half (x &gt; 0), the intruder a guarding cow
    /// chases.
    /// </summary>
    public Transform FindClosestChicken()
    {
        Transform closest = null;
        float closestDistance = Mathf.Infinity;

        foreach (var chicken in GameManager.instance.chickens)
        {
            if (chicken.transform.position.x > 0f && chicken.current_state != Chicken.State.PRISON)
            {
                float dist = Vector3.Distance(chicken.transform.position, transform.position);
                if (dist < closestDistance)
                {
                    closest = chicken.transform;
                    closestDistance = dist;
                }
            }
        }

        return closest;
    }

    private void OnCollisionEnter2D(Collision2D _other)
    {
        if (_other.gameObject.CompareTag("chicken"))
        {
            // A cow is caught only on the chickens' half, x < 0.
            if (transform.position.x < 0f && current_state != State.PRISON)
            {
                current_state = State.PRISON;
                // The count follows this cow's own change to PRISON, so it includes itself if
                // fellow_cows holds it. Counts above 3 match no case and leave the cow in place.
                int prison_count = fellow_cows.FindAll(cow => cow.current_state == State.PRISON).Count;
                switch (prison_count)
                {
                    case 0: transform.position = prison_pos_a; break;
                    case 1: transform.position = prison_pos_b; break;
                    case 2: transform.position = prison_pos_c; break;
                    case 3: transform.position = prison_pos_d; break;
                }
                if (has_apple)
                {
                    has_apple = false;
                    // Once collected is false, Apple's Update also clears its cow_ref on the next
                    // frame. ReturnHome puts the apple back at its start.
                    collected_apple.collected = false;
                    collected_apple.ReturnHome();
                    collected_apple = null;
                }
            }
        }

        if (_other.gameObject.CompareTag("cow"))
        {
            var cow = _other.gameObject.GetComponent<Cow>();
            // Only a cow already in RESCUE and carrying no apple frees a jailed teammate, and both
            // then head home.
            if (!has_apple && current_state == State.RESCUE && cow.current_state == State.PRISON)
            {
                cow.current_state = State.RETURN_HOME;
                current_state = State.RETURN_HOME;
            }
        }

    }

    private void OnTriggerEnter2D(Collider2D _other)
    {
        // An apple is picked up only when free, by an empty-handed cow not already heading home.
        if (_other.CompareTag("apple") && !has_apple && !_other.GetComponent<Apple>().collected &&
            current_state != State.RETURN_HOME)
        {
            has_apple = true;
            collected_apple = _other.GetComponent<Apple>();
            collected_apple.collected = true;
            collected_apple.cow_ref = this;
            current_state = State.RETURN_HOME;
        }

        if (_other.gameObject.CompareTag("cow_home"))
        {
            // A carrier scores and goes IDLE. A cow arriving empty-handed, such as a rescuer or
            // freed cow, just goes IDLE.
            if (has_apple && current_state == State.RETURN_HOME)
            {
                has_apple = false;
                current_state = State.IDLE;
                GameManager.instance.AddApple();
            }
            else if (!has_apple && current_state == State.RETURN_HOME)
            {
                current_state = State.IDLE;
            }
        }
    }

} 

// Cow Task Nodes

public class CowIsInState : CowNode
{
    private Cow.State state;
    public CowIsInState(Cow.State _state)
    {
        state = _state;
    }
    public override bool Execute(Cow _cow)
    {
        return (_cow.current_state == state);
    }
}

public class CowIdle : CowNode
{
    public override bool Execute(Cow _cow)
    {
        // Always succeeds, so as the last child it makes the root selector succeed every frame.
        _cow.body.velocity = Vector2.zero;
        return true;
    }
}

public class CowGetFlag : CowNode 
{
    public override bool Execute(Cow _cow)
    {
        _cow.SetGoToPosition(_cow.FindClosestApple());
        _cow.MoveToTarget();
        return true;
    }
}

public class CowReturnHome : CowNode
{
    public override bool Execute(Cow _cow)
    {
        // Returns a freed cow's body from Static to Dynamic so it can move.
        _cow.body.bodyType = RigidbodyType2D.Dynamic;
        _cow.SetGoToPosition(GameManager.instance.cow_home);
        _cow.MoveToTarget();
        return true;
    }
}

public class CowRescue : CowNode
{
    public override bool Execute(Cow _cow)
    {
        _cow.SetGoToPosition(_cow.FindClosestCowInPrison());
        _cow.MoveToTarget();
        return true;
    }
}

public class CowPrison : CowNode 
{
    public override bool Execute(Cow _cow)
    {
        // Keeps the jailed cow from being pushed while it waits for rescue.
        _cow.body.bodyType = RigidbodyType2D.Static;
        _cow.body.velocity = Vector2.zero;
        return true;
    }
}

public class CowGuard : CowNode
{
    public override bool Execute(Cow _cow)
    {
        _cow.SetGoToPosition(_cow.FindClosestChicken());
        _cow.MoveToTarget();
        return true;   
    }
}

// Cow Logic Machine

public abstract class CowNode
{
    public abstract bool Execute(Cow _cow);
}

public class CowSelector : CowNode
{
    private List<CowNode> nodes;

    public CowSelector(List<CowNode> _nodes)
    {
        nodes = _nodes;
    }

    /// <summary>
    /// Returns true at the first child that succeeds, and false only if every child fails.
    /// </summary>
    public override bool Execute(Cow _cow)
    {
        foreach (var node in nodes)
        {
            if (node.Execute(_cow))
            {
                return true;
            }
        }
        return false;
    }
}

public class CowSequence : CowNode
{
    private List<CowNode> nodes;

    public CowSequence(List<CowNode> _nodes)
    {
        nodes = _nodes;
    }

    /// <summary>
    /// Fails at the first failing child, so a state check in front gates its action.
    /// </summary>
    public override bool Execute(Cow _cow)
    {
        foreach (var node in nodes)
        {
            if (!node.Execute(_cow))
            {
                return false;
            }
        }
        return true;
    }
}
