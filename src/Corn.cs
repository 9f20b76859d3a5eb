using UnityEngine;

public class Corn : MonoBehaviour
{
    private Vector3 start_pos;

    [HideInInspector]
    public bool collected = false;

    public Vector3 awarded_pos;
    [HideInInspector]
    private Rigidbody2D body;
    [HideInInspector]
    public Vector3 follow_pos;
    public Vector3 flag_offset;
    public Chicken chicken_ref;
    // Start is called before the first frame update
    void Start()
    {
        // store the body
        body = GetComponent<Rigidbody2D>();
        // store starting position to send it back for testing
        start_pos = transform.position;
        follow_pos = start_pos;
        chicken_ref = null;
    }

    // Update is called once per frame
    void Update()
    {
        // Clearing collected drops the carrier link on the next frame and tells that chicken it no
        // longer holds corn.
        if (chicken_ref != null)
        {
            if (collected == false)
            {
                chicken_ref.has_corn = false;
                chicken_ref = null; 
            }
            else
            {
                follow_pos = chicken_ref.transform.position + flag_offset;
            }
        }
        // Position is rewritten every frame, so only follow_pos decides where the corn stays.
        transform.position = follow_pos;
    }
    
    
    /// <summary>
    /// Reaching chicken_home parks the corn at awarded_pos and releases the carrier. The corn stays
    /// collected, so no chicken goes for it again.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other) 
    {
        if (other.CompareTag("chicken_home"))
        {
            chicken_ref.has_corn = false;
            chicken_ref = null;
            follow_pos = awarded_pos;
            transform.position = awarded_pos;
        }
    }
    public void ReturnHome()//for testing purposes
    {
        collected = false;
        follow_pos = start_pos;
        transform.position = start_pos;
    }

}
