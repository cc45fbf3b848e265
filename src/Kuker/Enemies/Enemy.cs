/*
 * Drives one enemy through a per-frame action delegate. Start points the enemy at a target and
 * sets the action to walking. Trigger contacts switch the action to attacking a turret or the
 * house. Hits from bullets and slashes subtract life and can add a slow timer to the same
 * delegate. Update only invokes whatever doAction currently holds, so every behaviour change is a
 * reassignment of that delegate. The static list tracks live enemies, and the static event passes
 * the money reward when an enemy is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using Com.GarteTro.Kuker.Manager;
using Com.GarteTro.Kuker.Turrels;
using Com.GarteTro.Kuker.Player;
using System;

namespace Com.GarteTro.Kuker.Enemies
{
    public delegate void OnEnemyDie(int moneyDroped);

    [RequireComponent(typeof(BoxCollider), typeof(Rigidbody))]
    public class Enemy : MonoBehaviour
    {
        [SerializeField]
        protected string turretTag1 = "Turret1";
        [SerializeField]
        protected string turretTag2 = "Turret2";
        [SerializeField]
        protected string turretTag3 = "Turret3";
        [SerializeField] 
        protected string bulletTag = "Bullet";

        [SerializeField]
        protected string slowingBulletTag = "Bullet";

        [SerializeField]
        protected string houseTag = "House";

        [SerializeField]
        protected string playerHitTag = "PlayerHit";

        [SerializeField]
        protected string snipBulletTag = "SnipBullet";

        [SerializeField]
        protected string counterAtkTag = "CounterSlash";

        [SerializeField]
        protected string borderTag = "BorderLimit";

        [SerializeField]
        protected string isMoving = "isMoving";

        [SerializeField]
        protected string isBack = "back";

        [SerializeField]
        protected Transform targetEnemy;

        [SerializeField]
        protected float speed;

        [SerializeField]
        protected float damage;

        [SerializeField] 
        protected float attackSpeed;

        [SerializeField]
        protected float life;

        [SerializeField]
        protected int moneyDroped;
    
        /// <summary>
        /// Velocity vector, computed once in FoundDirection from speed. MoveToTarget adds it every
        /// frame, scaled by speedMultiplier and the frame's deltaTime.
        /// </summary>
        protected Vector3 direction;

        protected Turrel turretTargeted;

        protected float slowDuration;

        /// <summary>
        /// Attack timer shared by hitTurret and hitHouse. It is reset to zero on each new contact,
        /// so the first blow lands after a full attackSpeed interval.
        /// </summary>
        protected float elapsedTime;

        /// <summary>
        /// Scale on the step. A value of 1 means unslowed, and reduceSlow restores it to 1 when the
        /// slow ends.
        /// </summary>
        protected float speedMultiplier = 1.0f;

        protected Animator animator;

        /// <summary>
        /// Static registry of live enemies: added in Start, removed in OnDestroy.
        /// </summary>
        public static List<Enemy> list = new List<Enemy>();

        public static event OnEnemyDie onEnemyDie;

        /// <summary>
        /// Can hold several handlers at once: the move or attack handler plus reduceSlow while
        /// slowed.
        /// </summary>
        protected event Action doAction;
    
        // Use this for initialization
        void Awake()
        {
            animator = GetComponent<Animator>();
        }
    
        protected void Start()
        {
            // A kinematic body is never moved by physics, so position changes only in
            // MoveToTarget, while trigger callbacks still fire.
            GetComponent<Rigidbody>().isKinematic = true;
            doAction = MoveToTarget;
            FoundDirection();
            list.Add(this);
        }

        // Update is called once per frame
        protected void Update()
        {
            if (doAction != null)
            {
                doAction();
            }
        }

        protected void MoveToTarget()
        {
            animator.SetBool(isMoving,true);
            transform.position += direction * speedMultiplier * Time.deltaTime;
        }

        protected void hitTurret()
        {
            animator.SetBool(isMoving,false);
            // The timer advances before the null check. A destroyed turret compares equal to null
            // under Unity's overloaded ==, so the enemy returns to walking.
            elapsedTime += Time.deltaTime;
            if (turretTargeted == null)
            {
                doAction = MoveToTarget;
                if (speedMultiplier != 1.0f)
                {
                    doAction += reduceSlow;
                }
                return;
            }
            if (elapsedTime >= attackSpeed)
            {
                // Subtracting instead of zeroing keeps the leftover time: with attackSpeed 1 and
                // elapsedTime 1.02, the next blow comes 0.98 s later.
                elapsedTime -= attackSpeed;
                turretTargeted.LoseLife(damage);
            }
        }

        void hitHouse()
        {
            animator.SetBool(isMoving,false);
            elapsedTime += Time.deltaTime;
            // There is no exit from this action: once the house trigger is entered, the enemy
            // strikes every attackSpeed seconds until it is destroyed.
            if (elapsedTime >= attackSpeed)
            {
                elapsedTime -= attackSpeed;
                House.Instance.LoseLife(damage);
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (other.CompareTag(turretTag1) || other.CompareTag(turretTag2) || other.CompareTag(turretTag3))
            {
                doAction = MoveToTarget;
                if (speedMultiplier != 1.0f)
                {
                    doAction += reduceSlow;
                }
            }
        }

        protected void OnTriggerEnter(Collider other)
        {

            // The branches are checked in order, so a collider whose tag matches several tag
            // fields is handled only by the first matching branch.
            if (other.CompareTag(turretTag1) || other.CompareTag(turretTag2) || other.CompareTag(turretTag3))
            {
                turretTargeted = other.gameObject.GetComponent<Turrel>();
                doAction = hitTurret;
                if (speedMultiplier != 1.0f)
                {
                    doAction += reduceSlow;
                }
                elapsedTime = 0.0f;
            }
            else if (other.CompareTag(slowingBulletTag))
            {
                RayBullet lBullet = other.GetComponent<RayBullet>();
                LoseLife(lBullet.damage);
                GetSlowed(lBullet.slowIntensity, lBullet.slowTime);
            }
            else if (other.CompareTag(playerHitTag))
            {
                Slasher lSlasher = other.GetComponent<Slasher>();
                LoseLife(lSlasher.damage);
                // The slasher slows only when its reduction is positive, while slowing bullets
                // always call GetSlowed.
                if (lSlasher.slowReduction > 0f)
                {
                    GetSlowed(lSlasher.slowReduction,lSlasher.slowTime);
                }
            }
            else if (other.CompareTag(houseTag))
            {
                doAction = hitHouse;
                if (speedMultiplier != 1.0f)
                {
                    doAction += reduceSlow;
                }
                elapsedTime = 0.0f;
            }
            else if (other.CompareTag(snipBulletTag))
            {
                SnipBullet lBullet = other.GetComponent<SnipBullet>();
                LoseLife(lBullet.damage);
                // The sniper bullet is consumed by the first enemy it enters. Ray bullets and
                // slashes stay in place and can hit further enemies.
                Destroy(other.gameObject);
            }
            else if (other.CompareTag(counterAtkTag))
            {
                CounterSlash lCounterSlash = other.GetComponent<CounterSlash>();
                LoseLife(lCounterSlash.damage);
            }
            else if (other.CompareTag(borderTag))
            {
                // Reaching the border destroys the enemy, which still runs OnDestroy and raises
                // onEnemyDie, with no reward.
                moneyDroped = 0;
                Destroy(gameObject);
            }
        }

        public void LoseLife(float pLifeLosed)
        {
            life -= pLifeLosed;
            if (life <= 0)
            {   
                Destroy(gameObject);
            }
        }

        protected void FoundDirection()
        {
            // A serialized target takes priority; otherwise the wave manager's shared target is
            // used.
            if (targetEnemy == null)
            {
                targetEnemy = WaveManager.Instance.enemiesTarget;
            }
            // Example: a target 10 units to the right and speed 2 give a direction of (2, 0, 0).
            direction =  (targetEnemy.position - transform.position).normalized * speed;
            // In that example x is 2, so the enemy turns 180 degrees; negative x turns it to 0. While
            // |x| is below 1 the enemy walks mostly along z: isBack is set and the rotation stays
            // unchanged.
            if (direction.x < 1 && direction.x > -1)
            {
                animator.SetBool(isBack, true);
            }
            else
            {
                animator.SetBool(isBack, false);
                if (direction.x > 0)
                {
                    transform.localRotation = Quaternion.Euler(0, 180, 0);
                }
                else
                {
                    transform.localRotation = Quaternion.Euler(0, 0, 0);
                }
            }
        }
    
        /// <summary>
        /// On an unslowed enemy, intensity 0.3 takes speedMultiplier from 1 to 0.7 and adds the
        /// reduceSlow handler. On a slowed enemy the stronger slow stays and the timer restarts.
        /// </summary>
        public void GetSlowed(float pSlowIntensity, float pSlowTime)
        {
            if (speedMultiplier != 1.0f)
            {
                if (1- pSlowIntensity < speedMultiplier)
                {
                    speedMultiplier = 1 - pSlowIntensity;
                }
                slowDuration = pSlowTime;
                return;
            }
            speedMultiplier -= pSlowIntensity;
            slowDuration = pSlowTime;
            doAction += reduceSlow;
        }
        
        /// <summary>
        /// Counts the slow timer down each frame while subscribed. When it runs out, it removes
        /// itself and resets speedMultiplier to 1.
        /// </summary>
        public void reduceSlow()
        {
            slowDuration -= Time.deltaTime;
            if (slowDuration <= 0.0f)
            {
                doAction -= reduceSlow;
                speedMultiplier = 1.0f;
            }
        }

        protected void OnDestroy()
        {
            // Clearing the delegate stops all per-frame handlers. The reward event fires on every
            // destruction, with no reward for an enemy that reached the border.
            doAction = null;
            list.Remove(this);
            if (onEnemyDie != null)
            {
                onEnemyDie(moneyDroped);
            }
        }
    }
}
