// Stand-in for the camera shake package: moves nothing.
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShaker : MonoBehaviour
    {
        static CameraShaker instance;
        // Created on first use, so callers never see null.
        public static CameraShaker Instance
        {
            get { if (instance == null) instance = new GameObject("CameraShaker").AddComponent<CameraShaker>(); return instance; }
        }

        public void ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime) { }
    }
}
