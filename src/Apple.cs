/*
 * Keeps an apple in one of three places: at its start, trailing the cow that picked it up at that
 * cow's position plus flag_offset, or at awarded_pos after it reaches a cow_home trigger. Cow sets
 * collected and cow_ref when it picks the apple up. When the cow is jailed it clears collected and
 * calls ReturnHome.
 */
using UnityEngine;

public class Apple : MonoBehaviour
{
    private Vector3 start_pos;
    [HideInInspector] public bool collected;
    public Vector3 awarded_pos;

    [HideInInspector] private Rigidbody2D body;

    [HideInInspector] public Vector3 follow_pos;
    public Vector3 flag_offset;
    public Cow cow_ref;

    void Start()
    {
        body = GetComponent<Rigidbody2D>();

        start_pos = transform.position;
        follow_pos = start_pos;

        cow_ref = null;
    }

    void Update()
    {
        // When the cow has let go, collected is false while cow_ref is still set, so the link is
        // cut on both sides here.
        if (cow_ref != null)
        {
            if (collected)
            {
                follow_pos = cow_ref.transform.position + flag_offset;
            }
            else
            {
                cow_ref.has_apple = false;
                cow_ref = null;
            }
        }

        // This is written every frame, so follow_pos overrides any physics motion of the apple.
        transform.position = follow_pos;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // At home the apple is parked at awarded_pos and releases its cow. It stays collected, so no
        // cow goes for it again.
        if (other.CompareTag("cow_home"))
        {
            cow_ref.has_apple = false;
            cow_ref = null;
            follow_pos = awarded_pos;
            transform.position = awarded_pos;
        }
    }

    public void ReturnHome()
    {
        collected = false;
        follow_pos = start_pos;
        transform.position = start_pos;
    }
}
