/*
 * Runs a photo-matching game. At start it renders one screenshot from each pose in posList, then
 * shows them one at a time on photoMaterial and waits for the player to line checkObj up with the
 * current pose. Start must run SetupScreenshots before NextPos, because NextPos reads the
 * screenshots array. A matching shot locks input, flashes and plays a sound, and FadeOutPhoto
 * swaps in the next screenshot; a miss shakes the held photo. Past the last pose, EndScene slows
 * the player, fades out the music and shows the credits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityStandardAssets.Characters.FirstPerson;
using SubjectNerd.Utilities;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PhotoChecker : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI winText;
    [SerializeField] Transform checkObj;
    [SerializeField] float maxDist;
    /// <summary>
    /// Limit in degrees, compared with Quaternion.Angle between checkObj's rotation and this
    /// object's rotation.
    /// </summary>
    [SerializeField] float maxAngleDist;
    [SerializeField, Reorderable] Transform[] posList;
    [SerializeField] Camera playerCamera;
    [SerializeField] Material photoMaterial;
    [SerializeField] RenderTexture photo;
    [SerializeField] AudioClip goodSound, badSound;
    [SerializeField] PostProcessVolume cameraFlash;
    [SerializeField] float flashDuration;
    [SerializeField] float photoFadeOutTime;
    [SerializeField] float photoFadeInTime;
    [SerializeField] int cameraResWidth;
    [SerializeField] int cameraResHeight;
    [SerializeField] Transform photoTransform;
    [SerializeField] Vector3 photoZoomInPos;
    [SerializeField] Vector3 photoZoomRot;
    [SerializeField] float HintDelay;
    [SerializeField] FirstPersonController controller;
    [SerializeField] PostProcessVolume crystalFX;
    [SerializeField] float crystallizationTime;
    [SerializeField] SphericalFog fog;
    [SerializeField] AudioClip crystallizeSound;
    [SerializeField] Image creditsScreen;
    [SerializeField] TextMeshProUGUI LogoText;
    [SerializeField] TextMeshProUGUI CreditsText;
    [SerializeField] InterpolateMusic musicController;

    float currentShake;
    [SerializeField] float wrongShakeAmount = 0.5f;

    float currentCrystallizationTime;
    float currentHintDelay;
    bool photoLock;
    float currentFlashTime;
    /// <summary>
    /// Index of the next pose NextPos will load; after Start it is already 1, since the first pose
    /// is shown.
    /// </summary>
    int i;
    Camera thisCamera;
    float showPhotoTime;
    AudioSource source;
    Texture2D[] screenshots;
    Vector3 photoPosIntial; Quaternion photoRotIntial;

    bool photoZoomIn;

    bool crystallizing;
    /// <summary>
    /// True while the final pose is on screen: with three poses, i becomes 3 after the second
    /// correct shot, and the third correct shot then ends the scene.
    /// </summary>
    public bool OnLastPhoto() { return i == posList.Length; }

    // Start is called before the first frame update
    void Start()
    {
        currentHintDelay = HintDelay;
        // Saved so the held photo can ease back to its resting pose when zoom is turned off.
        photoPosIntial = photoTransform.localPosition; photoRotIntial = photoTransform.localRotation;
        source = GetComponent<AudioSource>();
        thisCamera = GetComponent<Camera>();
        // Capturing moves this object, since thisCamera sits on it, so NextPos right after places
        // it back on the first pose.
        SetupScreenshots();
        photoLock = false;
        NextPos();
        currentCrystallizationTime = crystallizationTime;
        crystallizing = false;
        // An _Amount of 0 shows the photo fully; the fade coroutines drive it toward 1 and back.
        photoMaterial.SetFloat("_Amount", 0);
    }

    void SetupScreenshots()
    {
        // Enabled only for the capture loop, and each frame is rendered by an explicit Render
        // call.
        thisCamera.enabled = true;
        screenshots = new Texture2D[posList.Length];
        for (int i = 0; i < posList.Length; i++)
        {
            Transform pos = posList[i];
            thisCamera.transform.SetPositionAndRotation(pos.position, pos.rotation);
            RenderTexture renderTexture = new RenderTexture(cameraResWidth, cameraResHeight, 24);
            thisCamera.targetTexture = renderTexture;
            screenshots[i] = new Texture2D(cameraResWidth, cameraResHeight, TextureFormat.RGB24, false);
            thisCamera.Render();
            // ReadPixels copies from the active render texture, so it is set after rendering and
            // cleared before the texture is destroyed.
            RenderTexture.active = renderTexture;
            screenshots[i].ReadPixels(new Rect(0, 0, cameraResWidth, cameraResHeight), 0, 0);
            screenshots[i].Apply();
            thisCamera.targetTexture = null;
            RenderTexture.active = null;
            Destroy(renderTexture);
        }
        thisCamera.enabled = false;
    }

    IEnumerator FadeOutPhoto()
    {
        float t = 0;
        while(t < 1)
        {
            photoMaterial.SetFloat("_Amount", t);
            yield return null;
            // The step comes after the yield, so the first frame always sets 0; with
            // photoFadeOutTime of 0.5, t reaches 1 after about half a second.
            t += Time.deltaTime / photoFadeOutTime;
        }
        // Swapped while the photo is fully faded, so the texture change is not seen.
        NextPos();
        yield return FadeInPhoto();
    }

    IEnumerator FadeInPhoto()
    {
        float t = 0;
        while (t < 1)
        {
            photoMaterial.SetFloat("_Amount", 1-t);
            yield return null;
            t += Time.deltaTime / photoFadeInTime;
        }
    }

    void NextPos()
    {
        if(i < posList.Length)
        {
            // This object holds the target pose that a shot is checked against in Update.
            transform.SetPositionAndRotation(posList[i].position, posList[i].rotation);
            photoMaterial.SetTexture("_MainTex", screenshots[i]);
            i++;
            // Shooting unlocks as soon as the new photo is loaded, before its fade-in ends.
            photoLock = false;
        }
        else
        {
            // photoLock stays set here, and EndScene sets crystallizing, which also blocks
            // shooting.
            StartCoroutine(EndScene());
        }
    }

    IEnumerator EndScene()
    {
        if (!crystallizing)
        {
            source.PlayOneShot(crystallizeSound);
            musicController.updateMusic = false;
            var sources = musicController.GetComponentsInChildren<AudioSource>();
            crystallizing = true;
            while(currentCrystallizationTime > 0)
            {
                // degree runs from 1 down to 0 over crystallizationTime, so slowdown, effect
                // weight and music volume change together.
                var degree = currentCrystallizationTime / crystallizationTime;
                controller.SetSlowDegree(degree);
                crystalFX.weight = 1 - degree;
                currentCrystallizationTime -= Time.deltaTime;
                foreach (var item in sources)
                {
                    item.volume = degree;
                }
                yield return null;
            }
            // Final values are set because the loop exits on the first frame past zero.
            controller.SetSlowDegree(0);
            crystalFX.weight = 1;
            foreach (var item in sources)
            {
                item.volume = 0;
            }

            yield return new WaitForSeconds(6);
            while(creditsScreen.color.a < 1)
            {
                // Alpha rises by 0.4 per second, so a fade from 0 takes 2.5 seconds.
                creditsScreen.color = new Color(creditsScreen.color.r, creditsScreen.color.g, creditsScreen.color.b, Mathf.Min(creditsScreen.color.a + Time.deltaTime * 0.4f, 1));
                yield return null;
            }
            yield return new WaitForSeconds(1);
            LogoText.enabled = true;
            yield return new WaitForSeconds(2);
            CreditsText.enabled = true;
        }
    }

    void Update()
    {
        // Shake decays by 0.1 per second; a miss sets 0.5 by default, so the shake settles after 5
        // seconds.
        currentShake = Mathf.Max(currentShake - Time.deltaTime * 0.1f, 0);
        if (!crystallizing)
        {
            currentHintDelay -= Time.deltaTime;
            // The hint mesh appears once HintDelay seconds pass without a correct shot.
            GetComponentInChildren<MeshRenderer>().enabled = currentHintDelay <= 0;
            // Lerping by 0.1 each frame eases the photo toward the zoomed or resting pose, with
            // random jitter scaled by currentShake added on top.
            photoTransform.localPosition = Random.insideUnitSphere * currentShake + Vector3.Lerp(photoTransform.localPosition, photoZoomIn? photoZoomInPos: photoPosIntial, .1f);
            photoTransform.localRotation = Quaternion.Lerp(photoTransform.localRotation, photoZoomIn? Quaternion.Euler(photoZoomRot): photoRotIntial, .1f);
        }

        if (currentFlashTime > 0)
        {
            currentFlashTime -= Time.deltaTime;
        }
        else
        {
            currentFlashTime = 0;
        }
        // After a correct shot the flash weight falls from 1 toward 0 over flashDuration.
        cameraFlash.weight = currentFlashTime / flashDuration;
        // Editor-only key that skips to the next pose.
        if (Input.GetKeyDown(KeyCode.P) && Application.isEditor)
        {
            NextPos();
        }
        if (Input.GetButtonDown("PhotoZoom"))
        {
            photoZoomIn = !photoZoomIn;
        }
        if (Input.GetButtonDown("Photo") && !crystallizing)
        {
            // A match needs the position within maxDist, the rotation within maxAngleDist degrees,
            // and no fade in progress; pressing during a fade counts as a miss.
            if ((checkObj.position - this.transform.position).sqrMagnitude < maxDist * maxDist && Quaternion.Angle(checkObj.rotation, this.transform.rotation) < maxAngleDist && !photoLock)
            {
                photoLock = true;
                source.PlayOneShot(goodSound);
                currentHintDelay = HintDelay;
                StartCoroutine("FadeOutPhoto");
                currentFlashTime = flashDuration;
            }
            else
            {
                source.PlayOneShot(badSound);
                currentShake = wrongShakeAmount;
            }
        }
        showPhotoTime -= Time.deltaTime;
        // playerCamera renders only while showPhotoTime is positive, and that value counts down
        // every frame.
        playerCamera.enabled = showPhotoTime > 0;
    }
}
