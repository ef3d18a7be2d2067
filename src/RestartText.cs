/*
 * Needs two Restart presses to reload the active scene by build index. The first press shows a
 * child TextMeshPro prompt for resetTime seconds, and a second press inside that window reloads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class RestartText : MonoBehaviour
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
        if (currentResetTime > 0f)
        {
            r.enabled = true;
            // The countdown drops before the input check. With resetTime 2, a second press 1.9
            // seconds later still sees about 0.1 and reloads.
            currentResetTime -= Time.deltaTime;
        }
        else
        {
            r.enabled = false;
        }
        
        if (Input.GetButtonDown("Restart"))
        {
            if (currentResetTime > 0)
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
            }
            else
            {
                // A press outside the window only arms it.
                currentResetTime = resetTime;
            }
        }
    }
}
