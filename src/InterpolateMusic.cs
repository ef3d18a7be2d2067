using UnityEngine;

/// <summary>
/// While updateMusic is set, eases every music layer under this object towards full volume.
/// PhotoChecker clears it at the ending and fades the layers out itself.
/// </summary>
public class InterpolateMusic : MonoBehaviour
{
    public bool updateMusic = true;

    void Update()
    {
        if (!updateMusic)
            return;
        foreach (var source in GetComponentsInChildren<AudioSource>())
            source.volume = Mathf.Lerp(source.volume, 1, Time.deltaTime);
    }
}
