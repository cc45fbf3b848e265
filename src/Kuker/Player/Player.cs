/*
 * Drives the single player character in a Unity scene: each frame it turns buff flags into
 * multipliers, moves the character from the input axes, and handles the turret build and slash
 * controls. Building a turret takes two presses through a translucent preview. The first press of
 * a turret button shows that turret's preview, and pressing the same button again while standing
 * on a turret spot pays the price and places the real turret. Souls are the currency: purchases
 * subtract them, the static Enemy.onEnemyDie event adds them, and OnSoulChange is raised on each
 * change. Static TurretSpot and Enemy handlers added in Start are removed in OnDestroy, which also
 * releases the FMOD instances made in Awake.
 */
using System;
using Com.GarteTro.Kuker.Enemies;
using Com.GarteTro.Kuker.Turrels;
using UnityEngine;

namespace Com.GarteTro.Kuker.Player
{
    /// <summary>
    /// Carries the new souls total after a change, so listeners can show it without reading the
    /// player.
    /// </summary>
    public delegate void SoulEventHandler(int soulsCount);
    public delegate void ControlsEventHandler();

    /// <summary>
    /// Rigidbody and BoxCollider are required so that trigger callbacks such as OnTriggerEnter
    /// below can fire.
    /// </summary>
    [RequireComponent(typeof(Animator), typeof(BoxCollider), typeof(Rigidbody))]
    public class Player : MonoBehaviour
    {
        #region Events

        /// <summary>
        /// Raised from Start with the starting total and from addToSoulsCount after every gain or
        /// purchase.
        /// </summary>
        public event SoulEventHandler OnSoulChange;
        /// <summary>
        /// Raised when turret button 1 opens or switches to the turret 1 preview; the 2 and 3
        /// events mirror this for their own buttons.
        /// </summary>
        public event ControlsEventHandler OnT1Input;
        public event ControlsEventHandler OnT2Input;
        public event ControlsEventHandler OnT3Input;
        /// <summary>
        /// Raised only when a turret is actually bought and placed.
        /// </summary>
        public event ControlsEventHandler OnValidateInput;
        /// <summary>
        /// Raised when the attack button discards an open preview instead of slashing.
        /// </summary>
        public event ControlsEventHandler OnCancelInput;

        #endregion

        #region Variables Unity Editor

        [SerializeField]
        protected string horizontalAxis = "Horizontal";

        [SerializeField]
        protected string verticalAxis = "Vertical";
        
        [SerializeField]
        protected string fire = "Fire";

        /// <summary>
        /// Units per second at full stick, before the per-axis factors and the speed buff are
        /// applied.
        /// </summary>
        [SerializeField]
        protected float maxSpeed = 1;

        /// <summary>
        /// Fraction of maxSpeed used on the x axis; verticalSpeed does the same for z.
        /// </summary>
        [Range(0, 1)]
        [SerializeField]
        protected float horizontalSpeed = 1;

        [Range(0, 1)]
        [SerializeField]
        protected float verticalSpeed = 1;

        [SerializeField]
        protected string turret1Input = "Turret1Input";

        [SerializeField]
        protected string turret2Input = "Turret2Input";

        [SerializeField]
        protected string turret3Input = "Turret3Input";

        [SerializeField]
        protected GameObject turret1Prefab;

        [SerializeField]
        protected GameObject turret2Prefab;

        [SerializeField]
        protected GameObject turret3Prefab;

        [SerializeField]
        protected int turret1Price;

        [SerializeField]
        protected int turret2Price;

        [SerializeField]
        protected int turret3Price;

        /// <summary>
        /// Where a preview floats when the player is not on a turret spot; it must be assigned,
        /// since addTurretPreview and Update read it.
        /// </summary>
        [SerializeField]
        protected Transform previewPosition;

        [Range(0, 1)]
        [SerializeField]
        protected float previewAlpha = .3f;

        [SerializeField]
        protected string attackInput = "AttackInput";

        /// <summary>
        /// Tag of trigger colliders that push the player back when touched.
        /// </summary>
        [SerializeField]
        protected string borderTag = "BorderLimit";

        [SerializeField]
        protected GameObject slashPrefab;

        /// <summary>
        /// Seconds during which the attack button is ignored after a slash.
        /// </summary>
        [SerializeField]
        protected float slashCooldown;

        #endregion

        #region Variables Protected

        /// <summary>
        /// Counts down toward zero inside checkInputs; while it is above zero, neither a slash nor
        /// a preview cancel is accepted.
        /// </summary>
        protected float slashTimer;
        /// <summary>
        /// Last clear movement direction, used to aim slashes and to push back from borders; it
        /// stays zero until the first qualifying move.
        /// </summary>
        protected Vector3 lastVelocityNormalized;

        protected Vector3 velocity;

        protected float deltaTime;

        /// <summary>
        /// Turret spot the player currently stands on; TurretSpot events set and clear it, and a
        /// purchase clears it.
        /// </summary>
        protected GameObject targetTurretSpot;
        
        /// <summary>
        /// The live preview object, or null when none is shown; checkInputs removes the old one
        /// before adding another, so there is at most one.
        /// </summary>
        protected GameObject previewTurret;
        
        protected Animator animator;

        #endregion

        #region Variables Public

        /// <summary>
        /// Starting souls. The field is public, but only addToSoulsCount raises OnSoulChange.
        /// </summary>
        public int soulsCount = 2000;

        #endregion

        #region Variables General

        /// <summary>
        /// Buff flags switched by nearby turrets; Update turns each flag into a multiplier of 1, or
        /// 1 plus its add value.
        /// </summary>
        public bool effectSlow;
        public bool effectAtk;
        public bool effectSpd;

        #endregion

        #region Variable Effect

        [Range(0, 1)]
        [SerializeField]
        protected float effectSlowAdd = 0.2f;

        [Range(0, 1)]
        [SerializeField]
        protected float effectAtkAdd = 0.2f;

        [Range(0, 1)]
        [SerializeField]
        protected float effectSpdAdd = 0.2f;

        /// <summary>
        /// Read by Slasher to scale slash slow and damage; effectSpdValue is only used here, for
        /// movement.
        /// </summary>
        public float effectSlowValue;
        public float effectAtkValue;
        protected float effectSpdValue;

        #endregion

        /// <summary>
        /// Singleton reference, set by the first Player to wake and cleared when that one is
        /// destroyed.
        /// </summary>
        private static Player _instance;
        public static Player Instance
        {
            get { return _instance; }
        }

        #region SoundEvents

        FMOD.Studio.EventInstance sTowerSelect;
        FMOD.Studio.EventInstance sTowerDeny;
        FMOD.Studio.EventInstance sTowerUnselect;

        void Awake()
        {
            // A second Player destroys its own object, so Instance keeps pointing to the first
            // one.
            if (_instance)
            {
                Destroy(gameObject);
            }
            else
            {
                // Creating events instances
                sTowerSelect = FMODUnity.RuntimeManager.CreateInstance("event:/SFX/Player/SFX_Player_Tower_Select");
                sTowerDeny = FMODUnity.RuntimeManager.CreateInstance("event:/SFX/Player/SFX_Player_Tower_Deny");
                sTowerUnselect = FMODUnity.RuntimeManager.CreateInstance("event:/SFX/Player/SFX_Player_Tower_Unselect");

                _instance = this;
            }
        }

        #endregion

        void Start()
        {
            // These static events outlive the player, so OnDestroy must remove each handler added
            // here.
            TurretSpot.onTriggerEnterWithPlayer += getTurretSpawnPoint;
            TurretSpot.onTriggerExitWithPlayer += removeTurretSpawnPoint;
            // Enemy deaths report a souls amount that is added straight to the total.
            Enemy.onEnemyDie += addToSoulsCount;

            animator = GetComponent<Animator>();

            // Only listeners that subscribed before this Start receive the starting total.
            if (OnSoulChange != null)
            {
                Debug.Log("event");
                OnSoulChange(soulsCount);
            }
        }

        void Update()
        {
            #region Effects

            // Example: with effectAtk on and effectAtkAdd 0.2, effectAtkValue becomes 1.2; with it
            // off, the value is reset to exactly 1 each frame.
            if (effectAtk)
            {
                effectAtkValue = 1 + effectAtkAdd;
            }
            else
            {
                effectAtkValue = 1;
            }

            if (effectSlow)
            {
                effectSlowValue = 1 + effectSlowAdd;
            }
            else
            {
                effectSlowValue = 1;
            }

            if (effectSpd)
            {
                effectSpdValue = 1 + effectSpdAdd;
            }
            else
            {
                effectSpdValue = 1;
            }

            #endregion
            
            deltaTime = Time.deltaTime;

            // Input is clamped to length 1, so (1, 0, 1) becomes about (0.707, 0, 0.707) and
            // diagonal movement is no faster than straight movement.
            velocity = Vector3.ClampMagnitude(new Vector3(Input.GetAxis(horizontalAxis), 0, Input.GetAxis(verticalAxis)), 1);
            // Per-frame displacement example: with maxSpeed 1, horizontalSpeed 1, the speed buff
            // at 1.2 and deltaTime 0.02, full right input moves 1 × 1 × 1.2 × 0.02 = 0.024 units.
            velocity.x = velocity.x * horizontalSpeed * (maxSpeed * effectSpdValue) * deltaTime;
            velocity.z = velocity.z * verticalSpeed * (maxSpeed * effectSpdValue) * deltaTime;

            // The threshold is checked against that per-frame displacement, so the direction only
            // updates on frames that move at least 0.1 units.
            if (velocity.magnitude >= 0.1)
        lastVelocityNormalized = velocity.normalized;

            // Moves the transform directly, not through the Rigidbody.
            transform.position += velocity;

            // Inputs are handled after moving, so a newly created preview is positioned in this
            // same frame below.
            checkInputs();

            // Keeps the preview snapped to the current spot, or to previewPosition when the player
            // is off any spot.
            if (previewTurret != null)
            {
                if (targetTurretSpot != null)
                {
                        previewTurret.transform.position = targetTurretSpot.transform.position;
                        previewTurret.transform.rotation = targetTurretSpot.transform.rotation;
                }
                else
                {
                        previewTurret.transform.position = previewPosition.position;
                        previewTurret.transform.rotation = previewPosition.rotation;
                }
            }
        }

        /// <summary>
        /// Handles at most one turret button per frame, checked in the order 1, 2, 3, then the
        /// attack button. For a turret button: too few souls plays the deny sound and returns.
        /// Standing on a spot with that same turret previewed buys it. Any other case opens or
        /// replaces the preview with that turret.
        /// </summary>
        void checkInputs()
        {
            if (Input.GetButtonDown(turret1Input))
            {
                if (soulsCount < turret1Price)
                {
                    sTowerDeny.start();
                    // Returning here also skips the slash timer countdown and the attack handling
                    // for this frame.
                    return;
                }

                if (previewTurret != null)
                {
                    if (targetTurretSpot != null)
                    {
                        // The preview is identified by tag, so a second press of the same button
                        // is what confirms a purchase.
                        if (previewTurret.CompareTag(turret1Prefab.tag))
                        {
                            // The preview is removed before paying and placing, so the real turret
                            // never overlaps it.
                            removeTurretPreview();
                            addToSoulsCount(-turret1Price);
                            addTurretAtSpot(turret1Prefab);

                            if (OnValidateInput != null)
                                OnValidateInput();
                        }
                        else
                        {
                            removeTurretPreview();
                            addTurretPreview(turret1Prefab);

                            if (OnT1Input != null)
                                OnT1Input();
                        }
                    }
                    else
                    {
                        removeTurretPreview();
                        addTurretPreview(turret1Prefab);

                        if (OnT1Input != null)
                            OnT1Input();
                    }
                }
                else
                {
                    addTurretPreview(turret1Prefab);

                    if (OnT1Input != null)
                        OnT1Input();
                }
            }
            else if (Input.GetButtonDown(turret2Input))
            {
                if (soulsCount < turret2Price)
                {
                    sTowerDeny.start();
                    return;
                }

                if (previewTurret != null)
                {
                    if (targetTurretSpot != null)
                    {
                        if (previewTurret.CompareTag(turret2Prefab.tag))
                        {
                            removeTurretPreview();
                            addToSoulsCount(-turret2Price);
                            addTurretAtSpot(turret2Prefab);

                            if (OnValidateInput != null)
                                OnValidateInput();
                        }
                        else
                        {
                            removeTurretPreview();
                            addTurretPreview(turret2Prefab);

                            if (OnT2Input != null)
                                OnT2Input();
                        }
                    }
                    else
                    {
                        removeTurretPreview();
                        addTurretPreview(turret2Prefab);

                        if (OnT2Input != null)
                            OnT2Input();
                    }
                }
                else
                {
                    addTurretPreview(turret2Prefab);
                    
                    if (OnT2Input != null)
                        OnT2Input();
                }
            }
            else if (Input.GetButtonDown(turret3Input))
            {
                if (soulsCount < turret3Price)
                {
                    sTowerDeny.start();
                    return;
                }

                if (previewTurret != null)
                {
                    if (targetTurretSpot != null)
                    {
                        if (previewTurret.CompareTag(turret3Prefab.tag))
                        {
                            removeTurretPreview();
                            addToSoulsCount(-turret3Price);
                            addTurretAtSpot(turret3Prefab);

                            if (OnValidateInput != null)
                                OnValidateInput();
                        }
                        else
                        {
                            removeTurretPreview();
                            addTurretPreview(turret3Prefab);

                            if (OnT3Input != null)
                                OnT3Input();
                        }
                    }
                    else
                    {
                        removeTurretPreview();
                        addTurretPreview(turret3Prefab);

                        if (OnT3Input != null)
                            OnT3Input();
                    }
                }
                else
                {
                    addTurretPreview(turret3Prefab);

                    if (OnT3Input != null)
                        OnT3Input();
                }
            }

            // While cooling down, the timer only shrinks and the attack button is not read, so a
            // preview cannot be cancelled during the cooldown.
            if (slashTimer > 0)
            {
                slashTimer -= Time.deltaTime;
            }

            else if (Input.GetButtonDown(attackInput))
            {
                // With a preview open, the attack button cancels it instead of slashing, and no
                // cooldown starts.
                if (previewTurret != null)
                {
                    removeTurretPreview();

                    if (OnCancelInput != null)
                        OnCancelInput();
                }
                else if (slashTimer <= 0)
                {
                    slashTimer = slashCooldown;

                    // Spawns the slash 2 units ahead along the last movement direction; before any
                    // qualifying move that direction is zero, so the slash appears on the player.
                    Vector3 spawnPosition = transform.position + lastVelocityNormalized * 2;
                    Instantiate(slashPrefab, spawnPosition, Quaternion.identity);
                }
            }
        }

        void getTurretSpawnPoint(GameObject sender)
        {
            targetTurretSpot = sender;
        }

        /// <summary>
        /// Clears whatever spot is stored, since the exit event carries no sender.
        /// </summary>
        void removeTurretSpawnPoint()
        {
            if (targetTurretSpot != null)
            {
                targetTurretSpot = null;
            }
        }

        /// <summary>
        /// Builds a non-interactive ghost of a turret prefab whose root needs a BoxCollider and a
        /// SpriteRenderer. The collider is turned off and alpha is set to previewAlpha. Behaviours
        /// on the copy and its children are disabled, so turret scripts such as Turrel.Update do
        /// not boost or fire.
        /// </summary>
        void addTurretPreview(GameObject turretPrefab)
        {
            GameObject preview = Instantiate(turretPrefab);

            preview.transform.position = previewPosition.transform.position;

            preview.GetComponent<BoxCollider>().enabled = false;

            SpriteRenderer spriteRenderer = preview.GetComponent<SpriteRenderer>();
            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, previewAlpha);

            Behaviour[] behaviours = preview.GetComponentsInChildren<Behaviour>();
            foreach (Behaviour behaviour in behaviours)
            {
                if (behaviour.name != "Transform")
                {
                    behaviour.enabled = false;
                }
            }

            sTowerSelect.start();

            previewTurret = preview;
        }

        /// <summary>
        /// Only valid while a preview exists, since it dereferences previewTurret.
        /// </summary>
        void removeTurretPreview()
        {
            Destroy(previewTurret.gameObject);
            previewTurret = null;

            sTowerUnselect.start();
        }

        /// <summary>
        /// Requires targetTurretSpot to be set. The turret keeps a link to the spot, which
        /// Turrel.OnDestroy reactivates, and the spot is hidden meanwhile. Clearing
        /// targetTurretSpot means the player must enter a spot again before the next purchase.
        /// </summary>
        void addTurretAtSpot(GameObject turretPrefab)
        {
            GameObject turret = Instantiate(turretPrefab);

            turret.transform.position = targetTurretSpot.transform.position;
            turret.transform.rotation = targetTurretSpot.transform.rotation;

            turret.GetComponent<Turrel>().turretSpotRef = targetTurretSpot.gameObject;
            targetTurretSpot.gameObject.SetActive(false);

            targetTurretSpot = null;
        }

        /// <summary>
        /// Purchases pass negative values; nothing here enforces a floor, so the price checks in
        /// checkInputs are what stop purchases from going below zero.
        /// </summary>
        void addToSoulsCount(int value)
        {
            soulsCount += value;
            Debug.Log(soulsCount);

            if (OnSoulChange != null)
            {
                OnSoulChange(soulsCount);
            }
        }

        /// <summary>
        /// This also runs for a duplicate destroyed in Awake, which is why Instance is only cleared
        /// when this object is the registered one.
        /// </summary>
        private void OnDestroy()
        {
            if (this == _instance)
            {
                _instance = null;
            }

            TurretSpot.onTriggerEnterWithPlayer -= getTurretSpawnPoint;
            TurretSpot.onTriggerExitWithPlayer -= removeTurretSpawnPoint;
            Enemy.onEnemyDie -= addToSoulsCount;

            sTowerSelect.release();
            sTowerDeny.release();
            sTowerUnselect.release();
        }

        /// <summary>
        /// Touching a border trigger moves the player 2 units back, against the last movement
        /// direction.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag(borderTag))
            {
                transform.position += -lastVelocityNormalized * 2;
            }
        }
    }
}
