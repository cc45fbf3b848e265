/*
 * Homing projectile that picks the nearest enemy from the static Enemy.list, turns toward it at a
 * limited rate and flies forward. It picks a new target whenever the current one is gone. It
 * destroys itself at once if no enemies remain, and otherwise dies after duration seconds.
 */
using System.Collections.Generic;
using Com.GarteTro.Kuker.Enemies;
using UnityEngine;

namespace Com.GarteTro.Kuker.Turrels
{
    public class SnipBullet : MonoBehaviour 
    {
        [SerializeField]
        public float damage;
        [SerializeField]
        protected float speed;
        [SerializeField]
        protected float rotationSpeed;
        [SerializeField]
        protected float duration;

        protected Enemy actualtarget;
        
        void Start () 
        {
            SetTarget();

            Destroy(this.gameObject, duration);
        }    
        
        // Update is called once per frame
        void Update () 
        {
            // A destroyed enemy compares equal to null in Unity, which triggers a retarget.
            if (actualtarget == null) SetTarget();
            // Still null means the list was empty and destruction is already pending, so movement
            // is skipped.
            if (actualtarget == null) return;

            // rotationSpeed caps the turn in degrees per second, so the bullet curves toward the
            // target rather than snapping to it.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(actualtarget.transform.position - transform.position), rotationSpeed * Time.deltaTime);

            //translate equivalent
            transform.position += transform.forward * speed * Time.deltaTime;
        }

        private void SetTarget()
        {
            List<Enemy> enemyList = Enemy.list;

            if(enemyList.Count == 0)
            {
                Destroy(this.gameObject);
                return;
            }
            
            float distance = 0;

            // Scans from the end: the first iteration seeds distance, and only strictly closer
            // enemies replace it, so ties go to the higher index.
            for (int i = enemyList.Count - 1; i >= 0; i --)
            {
                float actDistance = Vector3.Distance(transform.position, enemyList[i].transform.position);
                if(i == enemyList.Count - 1 || distance > actDistance)
                {
                    distance = actDistance;
                    actualtarget = enemyList[i];
                }
            }
        }
    }
}
