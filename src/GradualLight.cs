/*
 * Each frame tints the Light on lightRef with the gradient colour sampled at the shared timer's
 * progress ratio.
 */
using UnityEngine;

namespace Com.GarteTro {
    public class gradualLight : MonoBehaviour
    {

        [SerializeField] Gradient lightColor;
        [SerializeField] Transform lightRef;
        [SerializeField] Timer timer;

        void Update()
        {
            lightRef.GetComponent<Light>().color = lightColor.Evaluate(timer.TimeRatio);
        }



    }
}
