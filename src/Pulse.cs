using UnityEngine;

public class Pulse : MonoBehaviour
{
    [SerializeField]
    private AnimationCurve pulseCurve;

    [SerializeField]
    private float pulseIntensity;

    [SerializeField]
    private float pulseTime;

    private float pulseTimeCurrent = 0f;

    private Vector3 initialScale;

    // Start is called before the first frame update
    void Start()
    {
        initialScale = transform.localScale;
    }

    // Update is called once per frame
    void Update()
    {
        pulseTimeCurrent += Time.deltaTime;
        // Subtracting rather than zeroing keeps the overshoot, so the cycle length does not drift.
        if (pulseTimeCurrent > pulseTime)
            pulseTimeCurrent -= pulseTime;

        // A curve value of 0.5 turns scale (1,2,1) into (1.5,2.5,1.5).
        transform.localScale = initialScale + (Vector3.one * pulseCurve.Evaluate(pulseTimeCurrent / pulseTime));
    }
}
