// Stand-in for the ProCamera2D plug-in's ProCamera2D, ProCamera2DShake and
// ProCamera2DZoomToFitTargets, written from the calls in src/; not the plug-in's code.
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    /// <summary>
    /// While enabled, keeps the camera's x and y on the mean position of its targets; z stays.
    /// </summary>
    public class ProCamera2D : MonoBehaviour
    {
        public List<Transform> CameraTargets = new List<Transform>();

        public void AddCameraTarget(Transform targetTransform)
        {
            CameraTargets.Add(targetTransform);
        }

        private void LateUpdate()
        {
            float x = 0f;
            float y = 0f;
            int count = 0;
            foreach (Transform target in CameraTargets)
            {
                if (target == null)
                {
                    continue;
                }
                x += target.position.x;
                y += target.position.y;
                count++;
            }
            if (count == 0)
            {
                return;
            }
            float z = transform.position.z;
            transform.position = new Vector3(x / count, y / count, z);
        }
    }

    /// <summary>
    /// Camera shakes by preset number. There is no shake to draw here, so each request is
    /// recorded in ShakesPlayed.
    /// </summary>
    public class ProCamera2DShake : MonoBehaviour
    {
        public List<int> ShakesPlayed = new List<int>();

        public void ShakeUsingPreset(int presetIndex)
        {
            ShakesPlayed.Add(presetIndex);
        }
    }

    /// <summary>
    /// Zooms to keep every target in view; only switched on and off by src/, so it does nothing.
    /// </summary>
    public class ProCamera2DZoomToFitTargets : MonoBehaviour
    {
    }
}
