using UnityEngine;

public class Spin : MonoBehaviour
{
    [SerializeField] Vector3 rotateVec;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // rotateVec is in degrees per second, so the spin does not depend on frame rate.
        transform.Rotate(rotateVec * Time.deltaTime);
    }
}
