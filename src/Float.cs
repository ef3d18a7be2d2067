/*
 * Bobs the object up and down around the position it had at Start, following a sine wave scaled by
 * amplitude and frequency.
 */
using UnityEngine;

public class Float : MonoBehaviour
{
    [SerializeField]
    private float amplitude;

    [SerializeField]
    private float frequency;

    private Vector3 startPos;

    private void Start()
    {
        startPos = transform.position;
    }

    private void Update()
    {
        transform.position = startPos + new Vector3(0, Mathf.Sin(Time.time * frequency) * amplitude, 0);
    }
}
