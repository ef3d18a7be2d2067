using UnityEngine;

public class TurnTowardsObject : MonoBehaviour
{
    [SerializeField] Transform target;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Keeps world up. target must not share this position, or the look vector is zero.
        transform.rotation = Quaternion.LookRotation(target.position - transform.position, Vector3.up);
    }
}
