/*
 * Hides a child TextMeshPro label and this object's Image for good once Photo, PhotoZoom or Jump
 * is pressed after a delay.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HideOnInput : MonoBehaviour
{
    [SerializeField]
    private float timeToHide = 6f;

    TextMeshProUGUI r;

    Image i;

    bool inputDone = false;

    // Start is called before the first frame update
    void Start()
    {
        r = GetComponentInChildren<TextMeshProUGUI>();

        i = GetComponent<Image>();   
    }

    // Update is called once per frame
    void Update()
    {
        // The countdown keeps falling below zero, so any press after timeToHide seconds counts and
        // earlier presses are ignored.
        timeToHide -= Time.deltaTime;

        if ((Input.GetButtonDown("Photo") || Input.GetButtonDown("PhotoZoom") || Input.GetButtonDown("Jump")) && timeToHide < 0)
        {
            inputDone = true;
        }

        // Either component may be missing, so each is toggled only if it was found.
        if(r)
            r.enabled = !inputDone;

        if (i)
            i.enabled = !inputDone;
    }
}
