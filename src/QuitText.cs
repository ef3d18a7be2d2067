/*
 * Needs two Quit presses to close the application. The first press shows a child TextMeshPro
 * prompt for resetTime seconds, and a second press while it shows quits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class QuitText : MonoBehaviour
{
    private TextMeshProUGUI r;

    [SerializeField]
    private float resetTime;

    private float currentResetTime = 0.0f;

    // Start is called before the first frame update
    void Start()
    {
        r = GetComponentInChildren<TextMeshProUGUI>();
    }

    // Update is called once per frame
    void Update()
    {
        // The prompt is visible exactly while the countdown is positive.
        if (currentResetTime > 0f)
        {
            r.enabled = true;
            currentResetTime -= Time.deltaTime;
        }
        else
        {
            r.enabled = false;
        }
        
        if (Input.GetButtonDown("Quit"))
        {
            // A press after the window has run out only starts it again.
            if (currentResetTime > 0)
            {
                Application.Quit();
            }
            else
            {
                currentResetTime = resetTime;
            }
        }
    }

}
