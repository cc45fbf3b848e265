/*
 * Base turret: holds life, takes damage through LoseLife, and each frame applies or removes a
 * player buff depending on whether the player is within rangeEffect. Subclasses choose the buff by
 * overriding the two hook methods, and create the two FMOD sound instances in their own Start.
 * OnDestroy reactivates the turret spot, lifts any buff still applied and releases those sounds.
 */
using Com.GarteTro.Kuker.Enemies;
using Com.GarteTro.Kuker.Player;
using UnityEngine;

namespace Com.GarteTro.Kuker.Turrels
{
    public class Turrel : MonoBehaviour 
    {
        [SerializeField]
        protected float life = 12;

        [SerializeField]
        [Range(1, 10)]
        protected float rangeEffect = 5;

        /// <summary>
        /// Set by Player.addTurretAtSpot; subclasses use its rotation to orient the objects they
        /// spawn.
        /// </summary>
        public GameObject turretSpotRef;

        protected bool boostingPlayer;

        #region Sound

        protected FMOD.Studio.EventInstance sTowerDamaged;
        protected FMOD.Studio.EventInstance sTowerSpawn;

        #endregion

        public virtual void LoseLife(float lifeLosed)
        {
            sTowerDamaged.start();

            life -= lifeLosed;

            // Destroy is deferred to the end of the frame, so code after base.LoseLife in
            // subclasses still runs.
            if (life <= 0)
                Destroy(this.gameObject);
        }

        protected virtual void Update()
        {
            // The boost hook runs on every frame in range, not just on entry, while removal runs
            // once on leaving. Player.Player is needed because the namespace and the class share a
            // name.
            if (Vector3.Distance(Player.Player.Instance.transform.position, transform.position) < rangeEffect)
            {
                addBoostToPlayer();
                boostingPlayer = true;
            }
            else if (boostingPlayer)
            {
                removeBoostToPlayer();
                boostingPlayer = false;
            }
        }

        protected virtual void addBoostToPlayer()
        {}

        protected virtual void removeBoostToPlayer()
        {}

        void OnDestroy ()
        {
            if (turretSpotRef != null)
                turretSpotRef.gameObject.SetActive(true);

            // Skips removing the buff when the player is already gone.
            if (boostingPlayer && Player.Player.Instance != null)
                removeBoostToPlayer();

            sTowerDamaged.release();
            sTowerSpawn.release();
        }
    }
}
