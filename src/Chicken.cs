/*
 * Runs one chicken on the team whose home half is x < 0. Each frame it keeps the chicken inside
 * the field, picks a job from the states of its teammates, then walks a small tree of selector and
 * sequence nodes whose action node sets a target and a velocity. Collisions and triggers make the
 * sharp changes: a cow touching it past x = 0 jails it, touching a jailed teammate frees both, and
 * picking up corn or reaching chicken_home sends it home or back to IDLE. Teammates read each
 * other's current_state and position through fellow_chickens, and corn ownership is shared with
 * Corn through collected and chicken_ref.
 */
using System.Collections.Generic;
using UnityEngine;

public class Chicken : MonoBehaviour
{
    /// <summary>
    /// PRISON, GET_FLAG and RETURN_HOME are held until a collision or trigger changes them.
    /// UpdateState only replaces IDLE, RESCUE and GUARD.
    /// </summary>
    public enum State { IDLE, GET_FLAG, RETURN_HOME, RESCUE, PRISON, GUARD }

    public State current_state;
    private ChickenNode root_node;

    [HideInInspector] public bool player_controlled;

    [HideInInspector] public Transform go_to_pos;
    [HideInInspector] public Rigidbody2D body;
    [HideInInspector] public SpriteRenderer look_dir;

    /// <summary>
    /// Jail slots, picked by how many teammates are already jailed when this chicken is caught.
    /// </summary>
    [HideInInspector] public Vector3 prison_pos_a;
    public Vector3 prison_pos_b;
    public Vector3 prison_pos_c;
    public Vector3 prison_pos_d;

    /// <summary>
    /// has_corn and collected_corn are set together on pickup and cleared together on capture.
    /// Scoring at home clears only has_corn.
    /// </summary>
    [HideInInspector] public bool has_corn;
    public List<Corn> corns;
    [HideInInspector] public Corn collected_corn;
    /// <summary>
    /// Read every frame for the state and position counts that drive UpdateState and the clamping.
    /// </summary>
    public List<Chicken> fellow_chickens;

    public LayerMask cow_layer_mask;
    /// <summary>
    /// Only the direction of the summed push is used, so for any positive value this strength
    /// cancels out in the final normalize.
    /// </summary>
    public float avoidance_strength;
    public float avoidance_range;

    public float speed = 5.0f;

    void Start()
    {
        body = GetComponent<Rigidbody2D>();
        look_dir = GetComponent<SpriteRenderer>();

        // Children are tried in order and the first that returns true ends the tick, so prison
        // must stay first, ahead of the player check, for a jailed player to be frozen too. The
        // final ChickenIdle catches IDLE and any state with no branch.
        root_node =
            new ChickenSelector(new List<ChickenNode> {
                new ChickenSequence(new List<ChickenNode> { new ChickenIsInState(State.PRISON), new ChickenPrison() }),
                new ChickenSequence(new List<ChickenNode> { new IsPlayerControlled(), new ChickenIdle() }),
                new ChickenSequence(new List<ChickenNode> { new ChickenIsInState(State.GET_FLAG), new ChickenGetFlag() }),
                new ChickenSequence(new List<ChickenNode> { new ChickenIsInState(State.RETURN_HOME), new ChickenReturnHome() }),
                new ChickenSequence(new List<ChickenNode> { new ChickenIsInState(State.RESCUE), new ChickenRescue() }),
                new ChickenSequence(new List<ChickenNode> { new ChickenIsInState(State.GUARD), new ChickenGuard() }),
                new ChickenIdle()
            });
    }

    void Update()
    {
        // PlayerController moves and clamps the held chicken. Its own tick runs only while it is
        // jailed, so the prison branch keeps it frozen.
        if (player_controlled && current_state != State.PRISON)
        {
            return;
        }

        if (body.velocity.x < 0)
        {
            look_dir.flipX = true;
        }
        else
        {
            look_dir.flipX = false;
        }

        // Counts the free teammates that are currently past the centre line on the far half.
        int chickens_across = fellow_chickens.FindAll(chicken => 
            chicken.transform.position.x > 0f && chicken.current_state != State.PRISON).Count;

        // A chicken heading home is exempt from the clamp, since it may still be on the far half
        // and must be able to cross back.
        if (!player_controlled && chickens_across > 0 && current_state != State.PRISON &&
            current_state != State.RETURN_HOME)
        {
            // The home half ends at -0.1 rather than 0, so a held chicken never reaches x > 0.
            // That keeps it out of reach of cow tagging and out of its own chickens_across count.
            float min_x = -13.4f;
            float max_x = -0.1f;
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

        // The state is chosen before the tree runs, so the tree acts on this frame's choice.
        UpdateState();

        root_node.Execute(this);
    }

    private void UpdateState()
    {
        // Players and the three held states keep their state. Only IDLE, RESCUE and GUARD are
        // decided again each frame.
        if (player_controlled
            || current_state == State.PRISON
            || current_state == State.GET_FLAG
            || current_state == State.RETURN_HOME)
        {
            return;
        }

        int prison_count = fellow_chickens.FindAll(chicken => chicken.current_state == State.PRISON).Count;
        int flag_count = fellow_chickens.FindAll(chicken => chicken.current_state == State.GET_FLAG).Count;
        int chickens_across = fellow_chickens.FindAll(chicken =>
            chicken.transform.position.x > 0f && chicken.current_state != State.PRISON).Count;

        // Priority is rescue, then fetch, then guard. With 1 jailed, 0 fetching and 0 across the
        // result is RESCUE. With 0 jailed, 0 fetching and 0 across it is GET_FLAG. Any fetcher or
        // any teammate across gives GUARD, so once one chicken holds GET_FLAG, teammates that
        // decide afterwards see flag_count 1 and guard.
        if (prison_count > 0 && flag_count == 0 && chickens_across == 0)
        {
            current_state = State.RESCUE;
            return;
        }
        if (flag_count == 0 && chickens_across == 0)
        {
            current_state = State.GET_FLAG;
            return;
        }

        current_state = State.GUARD;
        return;
    }

    public void SetGoToPosition(Transform position)
    {
        go_to_pos = position;
    }

    public void MoveToTarget()
    {
        if (go_to_pos != null)
        {
            Vector3 avoidanceDirection = CalculateAvoidanceDirection();
            // Adds the unit vector to the target and the unit avoidance vector, then normalizes
            // again. A target due right (1,0) with a push due up (0,1) gives (0.71,0.71); times
            // speed 5 that is about (3.54,3.54). With no cows near, the avoidance is zero and the
            // chicken heads straight in.
            Vector3 direction = ((go_to_pos.position - transform.position).normalized + avoidanceDirection).normalized;
            body.velocity = direction * speed;
        }
        else
        {
            // With no target, such as no free corn, no jailed teammate or no intruding cow, the
            // chicken stops.
            body.velocity = Vector2.zero;
        }
    }

    private Vector3 CalculateAvoidanceDirection()
    {
        Vector3 avoidanceDir = Vector3.zero;

        // Avoidance applies only from x > -0.5, that is, near or past the centre line.
        if (body.position.x > -0.5f)
        {
            // A zero direction and zero distance make this a plain overlap test between a circle
            // of avoidance_range around the chicken and the cow layers.
            RaycastHit2D[] hits = Physics2D.CircleCastAll(transform.position, avoidance_range, Vector2.zero, 0, cow_layer_mask);

            foreach (var hit in hits)
            {
                Vector3 awayFromObstacle = (transform.position - hit.transform.position).normalized;
                avoidanceDir += awayFromObstacle * avoidance_strength;
            }
        }

        // Normalizing a zero vector gives zero, so with no hits nothing is added to MoveToTarget's
        // direction.
        return avoidanceDir.normalized;
    }

    /// <summary>
    /// Scans linearly for the nearest uncollected corn. It returns null when every corn is taken or
    /// the list is empty.
    /// </summary>
    public Transform FindClosestCorn()
    {
        Transform closest = null;
        float closestDistance = Mathf.Infinity;

        foreach (var corn in corns)
        {
            if (!corn.collected)
            {
                float dist = Vector3.Distance(corn.transform.position, transform.position);
                if (dist < closestDistance)
                {
                    closest = corn.transform;
                    closestDistance = dist;
                }
            }
        }

        return closest;
    }

    /// <summary>
    /// Returns the nearest jailed teammate, or null when none is jailed.
    /// </summary>
    public Transform FindClosestChickenInPrison()
    {
        Transform closest = null;
        float closestDistance = Mathf.Infinity;

        foreach (var chicken in fellow_chickens)
        {
            if (chicken.current_state == State.PRISON)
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

    /// <summary>
    /// Returns the nearest free cow on the chickens' half (x &lt; 0), the intruder a guard chases,
    /// or null when there is none.
    /// </summary>
    public Transform FindClosestCow()
    {
        Transform closest = null;
        float closestDistance = Mathf.Infinity;

        foreach (var cow in GameManager.instance.cows)
        {
            if (cow.transform.position.x < 0f && cow.current_state != Cow.State.PRISON)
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

    private void OnCollisionEnter2D(Collision2D _other)
    {

        if (_other.gameObject.CompareTag("chicken"))
        {
            var chicken = _other.gameObject.GetComponent<Chicken>();
            // An AI rescuer must already be in RESCUE, while a held chicken can free a teammate
            // from any state except RETURN_HOME. Either way it must not carry corn, and both
            // chickens then head home.
            if (!player_controlled)
            {
                if (!has_corn && current_state == State.RESCUE && chicken.current_state == State.PRISON)
                {
                    // RETURN_HOME makes the freed chicken's tree run ChickenReturnHome, which
                    // turns its Static body back to Dynamic.
                    chicken.current_state = State.RETURN_HOME;
                    current_state = State.RETURN_HOME;
                }
            }
            else
            {
                if (!has_corn && chicken.current_state == State.PRISON && current_state != State.RETURN_HOME)
                {
                    chicken.current_state = State.RETURN_HOME;
                    current_state = State.RETURN_HOME;
                }
            }

        }

        if (_other.gameObject.CompareTag("cow")) 
        {
            // A cow only catches a chicken that is on the far half, x > 0.
            if (transform.position.x > 0f && current_state != State.PRISON)
            {
                current_state = State.PRISON;
                // The count is taken after this chicken's own state has changed, so it counts
                // itself if fellow_chickens holds it. A count above 3 matches no case, and the
                // chicken stays where it was caught.
                int prison_count = fellow_chickens.FindAll(chicken => chicken.current_state == State.PRISON).Count;
                switch (prison_count)
                {
                    case 0: transform.position = prison_pos_a; break;
                    case 1: transform.position = prison_pos_b; break;
                    case 2: transform.position = prison_pos_c; break;
                    case 3: transform.position = prison_pos_d; break;
                }
                if (has_corn)
                {
                    // The corn is released before the clear so that Corn sees it
                    // is free, and it is sent back to its start.
                    has_corn = false;
                    collected_corn.collected = false;
                    collected_corn.ReturnHome();
                    collected_corn = null;
                }
            }
        }

    }

    private void OnTriggerEnter2D(Collider2D _other)
    {
        // A corn is taken only when it is free, by a chicken that carries nothing and is not
        // already heading home.
        if (_other.CompareTag("corn") && !has_corn && !_other.GetComponent<Corn>().collected && 
            current_state != State.RETURN_HOME)
        {
            has_corn = true;
            collected_corn = _other.GetComponent<Corn>();
            collected_corn.collected = true;
            collected_corn.chicken_ref = this;
            current_state = State.RETURN_HOME;
        }

        if (_other.gameObject.CompareTag("chicken_home"))
        {
            // Arriving with corn scores it and goes IDLE. A rescuer or freed chicken arriving
            // without corn just goes IDLE, and UpdateState picks its next job on the following
            // frame.
            if(has_corn && current_state == State.RETURN_HOME)
            {
                has_corn = false;
                current_state = State.IDLE;
                GameManager.instance.AddCorn();
            }
            else if(!has_corn && current_state == State.RETURN_HOME)
            {
                current_state = State.IDLE;
            }
        }
    }

} 

// Chicken Task Nodes
public class IsPlayerControlled : ChickenNode
{
    public override bool Execute(Chicken _chicken)
    {
        return _chicken.player_controlled;
    }
}

public class ChickenIsInState : ChickenNode
{
    private Chicken.State state;
    public ChickenIsInState(Chicken.State _state)
    {
        state = _state;
    }
    public override bool Execute(Chicken _chicken)
    {
        return (_chicken.current_state == state);
    }
}

public class ChickenIdle : ChickenNode
{
    public override bool Execute(Chicken _chicken)
    {
        // This node always succeeds, so as the last child it makes the root selector succeed every
        // frame.
        _chicken.body.velocity = Vector2.zero;
        return true;
    }
}

public class ChickenGetFlag : ChickenNode
{
    public override bool Execute(Chicken _chicken)
    {
        _chicken.SetGoToPosition(_chicken.FindClosestCorn());
        _chicken.MoveToTarget();
        return true;
    }
}

public class ChickenReturnHome : ChickenNode
{
    public override bool Execute(Chicken _chicken)
    {
        // Undoes the Static body set by ChickenPrison, so a freed chicken can move again.
        _chicken.body.bodyType = RigidbodyType2D.Dynamic;
        _chicken.SetGoToPosition(GameManager.instance.chicken_home);
        _chicken.MoveToTarget();
        return true;
    }
}

public class ChickenRescue : ChickenNode
{
    public override bool Execute(Chicken _chicken)
    {
        _chicken.SetGoToPosition(_chicken.FindClosestChickenInPrison());
        _chicken.MoveToTarget();
        return true;
    }
}

public class ChickenPrison : ChickenNode
{
    public override bool Execute(Chicken _chicken)
    {
        // A Static body is not pushed by collisions, and its velocity is zeroed as well.
        _chicken.body.bodyType = RigidbodyType2D.Static;
        _chicken.body.velocity = Vector2.zero;
        return true;
    }
}

public class ChickenGuard : ChickenNode
{
    public override bool Execute(Chicken _chicken)
    {
        _chicken.SetGoToPosition(_chicken.FindClosestCow());
        _chicken.MoveToTarget();
        return true;
    }
}

// Chicken Logic Machine

public abstract class ChickenNode
{
    public abstract bool Execute(Chicken _chicken);
}

public class ChickenSelector : ChickenNode
{
    private List<ChickenNode> nodes;

    public ChickenSelector(List<ChickenNode> _nodes)
    {
        nodes = _nodes;
    }

    /// <summary>
    /// Returns true at the first child that succeeds, and later children are not run. It returns
    /// false only if all children fail.
    /// </summary>
    public override bool Execute(Chicken _chicken)
    {
        foreach (var node in nodes)
        {
            if (node.Execute(_chicken))
            {
                return true;
            }
        }
        return false;
    }
}

public class ChickenSequence : ChickenNode
{
    private List<ChickenNode> nodes;

    public ChickenSequence(List<ChickenNode> _nodes)
    {
        nodes = _nodes;
    }

    /// <summary>
    /// Stops at the first child that fails, so a state test in front gates its action node.
    /// </summary>
    public override bool Execute(Chicken _chicken)
    {
        foreach (var node in nodes)
        {
            if (!node.Execute(_chicken))
            {
                return false;
            }
        }
        return true;
    }
}
