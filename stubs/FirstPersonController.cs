// Stand-in for the Standard Assets first-person player controller: it moves nothing; it keeps the
// slow degree it was given for the host to read.
namespace UnityStandardAssets.Characters.FirstPerson;

public class FirstPersonController : UnityEngine.MonoBehaviour
{
    public float slowDegree = 1;
    public void SetSlowDegree(float degree) => slowDegree = degree;
}
