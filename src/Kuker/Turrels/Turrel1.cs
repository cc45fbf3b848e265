/*
 * Laser turret that fires bulletPrefab on a fixed period, oriented by its turret spot's rotation,
 * and grants the player the slow buff while the player is in range.
 */
using Com.GarteTro.Kuker.Player;
using UnityEngine;

namespace Com.GarteTro.Kuker.Turrels
{
    public class Turrel1 : Turrel 
    {
        [SerializeField]
        protected GameObject bulletPrefab;

        [SerializeField]
        protected float fireRate;

        protected float timer;

        #region Sound

        private void Start()
        {
            // Creating events instances
            sTowerDamaged = FMODUnity.RuntimeManager.CreateInstance("event:/SFX/Towers/SFX_Tower_Laser_Hurt");
            sTowerSpawn = FMODUnity.RuntimeManager.CreateInstance("event:/SFX/Towers/SFX_Tower_Laser_Spawn");
            sTowerSpawn.start();
        }

        #endregion

        protected override void Update ()
        {
            base.Update();

            if (!GetComponent<Turrel>().isActiveAndEnabled)
            {
                Destroy(this);
            }

            // Example: with fireRate 0.5 and 0.2-second frames, the timer reaches 0.6 on the third
            // frame, fires, and resets to 0, dropping the 0.1 overshoot.
            timer += Time.deltaTime;
            
            if (timer >= fireRate) 
            {
                Debug.Log(bulletPrefab);
                // Needs turretSpotRef, which only turrets placed by Player receive; preview copies
                // have this script disabled.
                Instantiate(bulletPrefab, transform.position, turretSpotRef.transform.rotation);
                timer = 0;
            }
        }

        protected override void addBoostToPlayer()
        {
            Player.Player.Instance.effectSlow = true;
        }

        protected override void removeBoostToPlayer()
        {
            Player.Player.Instance.effectSlow = false;
        }


        
    }
}
