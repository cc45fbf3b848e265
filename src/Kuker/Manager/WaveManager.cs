/*
 * Runs the wave cycle from a delegate called every frame. StartNextWave raises the wave number,
 * plays the start sound, announces the wave and adds a per-second clock to that delegate. Once
 * every spawner in MobSpawner.list has reported that its enemies are out, it listens for enemy
 * deaths. When Enemy.list is empty the wave ends and the clock is dropped. After the last wave the
 * completion event fires; otherwise a timeBetweenWaves wait is installed that starts the next
 * wave.
 */
using Com.GarteTro.Kuker.Enemies;
using Com.GarteTro.Kuker.Spawner;
using System;
using UnityEngine;

namespace Com.GarteTro.Kuker.Manager
{
    public delegate void OnWaveOver(int actualWave);
    public delegate void OnWaveStart(int actualWave);
    public delegate void OnWavesCompleted();
    public delegate void NewSecondPast(int secondsPast);

    public class WaveManager : MonoBehaviour
    {
        [SerializeField] protected Transform _EnemiesTarget;
        [SerializeField] protected int numberOfWaves = 5;
        [SerializeField] protected float timeBetweenWaves = 10f;

        FMOD.Studio.EventInstance sWaveStart;

        protected float elapsedTime;
        protected int secondsPast;

        /// <summary>
        /// Holds whichever per-frame steps are active: countTime during a wave, WaitForNextWave
        /// between waves.
        /// </summary>
        protected event Action doAction;

        public Transform enemiesTarget { get => _EnemiesTarget; private set => _EnemiesTarget = value; }
        public int actualWave { get; private set; }
        public static WaveManager Instance { get; private set; }


        public event OnWaveOver onWaveOver;
        public event OnWaveStart onWaveStart;
        public event OnWavesCompleted onWavesCompleted;
        public event NewSecondPast newSecondPast;

        protected int mobSpawnCount;

        private void Awake()
        {
            Instance = this;
            sWaveStart = FMODUnity.RuntimeManager.CreateInstance("event:/SFX/Towers/SFX_Wave_Start");
        }

        public void Init()
        {
            actualWave = 0;
            StartNextWave();
        }

        // Start is called before the first frame update
        void Start()
        {	
            Init();
        }
        
        public void StartNextWave()
        {
            mobSpawnCount = 0;
            // Subscribed anew each wave and removed once all spawners have reported, so spawn
            // reports are counted only while a wave is spawning.
            MobSpawner.onAllEnemySpawned += MobSpawner_onAllEnemySpawned;
            
            actualWave += 1;
            sWaveStart.start();
            
            if (onWaveStart != null)
            {
                onWaveStart(actualWave);
            }
            elapsedTime = 0f;
            secondsPast = 0;
            doAction += countTime;
        }

        private void MobSpawner_onAllEnemySpawned()
        {
            mobSpawnCount += 1;
            
            // One report per spawner: with three spawners, the third report switches to watching
            // enemy deaths.
            if (mobSpawnCount == MobSpawner.list.Count)
            {
                MobSpawner.onAllEnemySpawned -= MobSpawner_onAllEnemySpawned;
                Enemy.onEnemyDie += Enemy_onEnemyDie;
                mobSpawnCount = 0;

            }
        }

        private void Enemy_onEnemyDie(int money)
        {
            if(Enemy.list.Count <= 0)
            {
                WaveIsOver();
            }
        }

        private void WaveIsOver()
        {
            Enemy.onEnemyDie -= Enemy_onEnemyDie;

            if(onWaveOver != null)
            {
                // Passes the number of the wave that comes next, not the one just finished.
                onWaveOver(actualWave + 1);
            }

            doAction -= countTime;

            if (actualWave >= numberOfWaves)
            {
                if(onWavesCompleted != null)
                {
                    onWavesCompleted();
                }
            }
            else
            {
                elapsedTime = 0;
                // Plain assignment replaces anything still in the delegate, so only the wait runs.
                doAction = WaitForNextWave;
            }

        }

        void WaitForNextWave()
        {
            elapsedTime += Time.deltaTime;
            Debug.Log(timeBetweenWaves - elapsedTime);
            if (elapsedTime >= timeBetweenWaves)
            {
                doAction -= WaitForNextWave;
                StartNextWave();
            }
        }

        void countTime()
        {
            elapsedTime += Time.deltaTime;
            if (elapsedTime >= 1f)
            {
                // Subtracting keeps the overshoot, so 1.03 becomes 0.03 rather than zero and the
                // count does not drift; at most one second is counted per frame.
                elapsedTime -= 1f;
                secondsPast += 1;
                if(newSecondPast !=  null)
                {
                    newSecondPast(secondsPast);
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (doAction != null)
            {
                doAction();
            }
        }

        private void OnDestroy()
        {
            // Static events outlive this object, so both handlers are removed; removing one that
            // is not attached does nothing.
            MobSpawner.onAllEnemySpawned -= MobSpawner_onAllEnemySpawned;
            Enemy.onEnemyDie -= Enemy_onEnemyDie;
            sWaveStart.release();
        }
    }
}
