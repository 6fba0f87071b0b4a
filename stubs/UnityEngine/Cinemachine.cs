// Part of the plain stand-in of Cinemachine (see README): a virtual camera that puts the main camera on
// the target it follows, with its lens size, and keeps the noise gain that ScreenShake sets.
using UnityEngine;

namespace Cinemachine
{
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public class CinemachineComponentBase : MonoBehaviour
    {
    }

    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow;
        public LensSettings m_Lens = new LensSettings { OrthographicSize = 5 };

        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            T found = GetComponent<T>();
            return found != null ? found : gameObject.AddComponent<T>();
        }

        private void Update()
        {
            Camera cam = Camera.main;
            if (cam == null)
            {
                return;
            }
            cam.orthographicSize = m_Lens.OrthographicSize;
            if (Follow != null)
            {
                Vector3 target = Follow.position;
                cam.transform.position = new Vector3(target.x, target.y, cam.transform.position.z);
            }
        }
    }
}
