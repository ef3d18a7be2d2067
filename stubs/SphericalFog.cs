// Stand-in for the spherical fog rendering effect: a bare MonoBehaviour.
public class SphericalFog : UnityEngine.MonoBehaviour { }
