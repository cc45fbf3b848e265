/*
 * Turns this object every frame, in the editor too, so that its forward axis points at the
 * assigned transform. When no transform is set, it falls back to the main camera.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Com.GarteTro.SpriteBehavior
{
    [ExecuteInEditMode]
    public class LookCamera : MonoBehaviour
    {

        [SerializeField, FormerlySerializedAs("camera")]
        protected Transform cameraToLook;

        void Start()
        {
            if (cameraToLook == null)
            {
                cameraToLook = Camera.main.transform;
            }
            UpdateRotation();
        }

        void Update()
        {
            UpdateRotation();
        }

        void UpdateRotation()
        {
            transform.rotation = Quaternion.LookRotation(cameraToLook.transform.position - transform.position);
        }
    }
}
