// Stand-in for the camera shake package: records shakes, moves nothing.
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
    public class CameraShaker : MonoBehaviour
    {
        static CameraShaker instance;
        // Set on Awake; created on first use when the scene holds none, so callers never see null.
        public static CameraShaker Instance
        {
            get { if (instance == null) instance = new GameObject("CameraShaker").AddComponent<CameraShaker>(); return instance; }
        }

        public List<Vector4> shakes = new List<Vector4>();

        void Awake() { instance = this; }

        public void ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            shakes.Add(new Vector4(magnitude, roughness, fadeInTime, fadeOutTime));
        }
    }
}
