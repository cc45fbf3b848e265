/*
 * Raises static events when an object tagged playerTag enters or leaves this spot's trigger; with
 * no subscriber nothing happens.
 */
using System;
using UnityEngine;

namespace Com.GarteTro.Kuker.Turrels
{
    public class TurretSpot : MonoBehaviour 
    {
        [SerializeField]
        protected string playerTag = "Player";

        /// <summary>
        /// Static, so one subscriber hears every spot: entry passes which spot, exit does not.
        /// </summary>
        public static event Action<GameObject> onTriggerEnterWithPlayer;
        public static event Action onTriggerExitWithPlayer;

        void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag(playerTag) && onTriggerEnterWithPlayer != null)
            {
                onTriggerEnterWithPlayer(gameObject);
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (other.CompareTag(playerTag) && onTriggerExitWithPlayer != null)
            {
                onTriggerExitWithPlayer();
            }
        }
    }
}
