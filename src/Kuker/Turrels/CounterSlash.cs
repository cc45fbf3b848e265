/*
 * Holds a damage value and destroys its object 0.2 seconds after Start.
 */
using UnityEngine;

namespace Com.GarteTro.Kuker.Turrels
{
    public class CounterSlash : MonoBehaviour 
    {
        [System.NonSerialized]
        public float damage;

        void Start () 
        {
            Destroy(this.gameObject, .2f);
        }
    }
}
