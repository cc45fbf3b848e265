/*
 * Slash hitbox spawned by Player: it lives 0.2 seconds, is drawn at 20% opacity, and exposes
 * damage and slow values that scale with the player's buffs at the moment they are read.
 */
using Com.GarteTro.Kuker.Player;
using UnityEngine;

namespace Com.GarteTro.Kuker.Player
{
    public class Slasher : MonoBehaviour 
    {
        [SerializeField]
        protected float _damage = 2;
        /// <summary>
        /// Example: _damage 2 with the attack buff active gives 2 × 1.2 = 2.4; reading this needs
        /// Player.Instance to exist.
        /// </summary>
        public float damage 
        {
            get 
            {
                return _damage * Player.Instance.effectAtkValue;
            }

            private set
            {}
        }

        [SerializeField]
        public float _slowReduction = .2f;
        /// <summary>
        /// Scaled by the slow buff, for example 0.2 × 1.2 = 0.24; slowTime below is not scaled.
        /// </summary>
        public float slowReduction
        {
            get
            {
                return _slowReduction * Player.Instance.effectSlowValue;
            }

            private set
            {}
        }

        [SerializeField]
        protected float _slowTime = 2;
        public float slowTime 
        {
            get 
            {
                return _slowTime;
            }

            private set
            {}
        }



        // Use this for initialization
        void Start () 
        {
            Destroy(this.gameObject, .2f);
            Color color = GetComponent<MeshRenderer>().material.color;
            GetComponent<MeshRenderer>().material.color = new Color(color.r, color.g, color.b, 0.2f);
        }
        

    }
}
