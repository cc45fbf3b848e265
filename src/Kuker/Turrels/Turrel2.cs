/*
 * Tank turret that grants the player the attack buff while in range and strikes back whenever it
 * survives damage.
 */
using Com.GarteTro.Kuker.Player;
using UnityEngine;

namespace Com.GarteTro.Kuker.Turrels
{
    public class Turrel2 : Turrel 
    {
        [SerializeField]
	    private GameObject counterSlashPrefab;

        [SerializeField]
        [Range(0,1)]
        private float coefCounterAtk = 0.4f;

        #region Sound

        private void Start()
        {
            // Creating events instances
            sTowerDamaged = FMODUnity.RuntimeManager.CreateInstance("event:/SFX/Towers/SFX_Tower_Tank_Hurt");
            sTowerSpawn = FMODUnity.RuntimeManager.CreateInstance("event:/SFX/Towers/SFX_Tower_Tank_Spawn");
            sTowerSpawn.start();
        }

        #endregion

        protected override void addBoostToPlayer()
        {
            Player.Player.Instance.effectAtk = true;
        }

        protected override void removeBoostToPlayer()
        {
            Player.Player.Instance.effectAtk = false;
        }

        /// <summary>
        /// The counterattack happens only if the hit left the turret alive, checked after the base
        /// has subtracted the damage and possibly queued destruction.
        /// </summary>
        public override void LoseLife(float lifeLosed)
        {
            base.LoseLife(lifeLosed);

            if (life > 0)
		        counterAtk(lifeLosed);
        }

        private void counterAtk(float damage)
        {
            // Spawns one unit ahead along the spot's forward, with damage scaled by
            // coefCounterAtk; for example, 5 damage × 0.4 = 2. The prefab must carry a
            // CounterSlash component.
            Vector3 spawnPosition = transform.position + turretSpotRef.transform.forward;
            GameObject counterAttack = Instantiate(counterSlashPrefab, spawnPosition, turretSpotRef.transform.rotation);
            counterAttack.GetComponent<CounterSlash>().damage = damage * coefCounterAtk;
        }
    }
}
