/*
 * Carries damage and slow values and destroys its own object duration seconds after Start.
 */
using UnityEngine;

namespace Com.GarteTro.Kuker.Turrels
{
    public class RayBullet : MonoBehaviour 
    {
        [SerializeField]
        public float damage;
        [SerializeField]
        public float slowIntensity;
        [SerializeField]
        public float slowTime;
        [SerializeField]
        protected float duration;

        void Start () 
        {
            Destroy(this.gameObject, duration);
        }
    }
}
