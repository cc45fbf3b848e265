/*
 * Schedules waves for one spawn point, driven by WaveManager events. Each spawner registers in a
 * static list. When a wave starts, it checks whether its next waveNumber entry matches that wave.
 * If so, it takes the matching WaveSetup and, on each newSecondPast tick, spawns at its own
 * position every enemy of that setup whose time has come. The static onAllEnemySpawned fires when
 * this spawner has nothing left to spawn for the wave: immediately when it has no setup, or after
 * its last enemy.
 */
using System;
using System.Collections.Generic;
using Com.GarteTro.Kuker.Enemies;
using Com.GarteTro.Kuker.Manager;
using UnityEngine;

namespace Com.GarteTro.Kuker.Spawner
{
    public class MobSpawner : MonoBehaviour 
    {
        /// <summary>
        /// Parallel to waveNumber: entry i is used for the wave numbered waveNumber[i].
        /// </summary>
        [SerializeField]
        protected List<WaveSetup> waveSpawner;

        /// <summary>
        /// Consumed in order, so wave numbers must be ascending; for example, [1, 3] spawns in
        /// waves 1 and 3, and wave 2 only raises onAllEnemySpawned.
        /// </summary>
        [SerializeField]
        protected List<int> waveNumber;

        /// <summary>
        /// Shared registry of live spawners, created by the first Awake.
        /// </summary>
        public static List<MobSpawner> list {get; private set;}

        protected int actualWave;
        
        protected int indexSpawner;

        protected WaveSetup actualWaveSetup;

        /// <summary>
        /// Static, so a listener receives a call from each spawner that finishes, not a single call
        /// per wave.
        /// </summary>
        public static event Action onAllEnemySpawned;

        public void Awake()
        {
            if (list == null)
                list = new List<MobSpawner>();
            
            list.Add(this);
            indexSpawner = 0;   
        }

        void Start () 
        {
            // Subscribed in Start, after the Awake calls, so WaveManager.Instance is expected to
            // exist by then.
            WaveManager.Instance.onWaveStart += Instance_onWaveStart;
            WaveManager.Instance.onWaveOver += Instance_onWaveOver;   
        }

        //Spawn enemy when
        void Instance_newSecondPast(int secondsPast)
        {
            //Check identique
            while (actualWaveSetup.index < actualWaveSetup.timeToSpawn.Count && actualWaveSetup.timeToSpawn[actualWaveSetup.index] <= secondsPast)
            {
                // The loop drains every entry due by this second, so enemies with equal or already
                // passed times spawn in one tick. timeToSpawn must be ascending, since the loop
                // stops at the first later time. Example: times [0, 0, 5] spawn two enemies at
                // second 0 and the third at second 5.
                Enemy enemy = Instantiate(actualWaveSetup.enemyToSpawn[actualWaveSetup.index++]);
                enemy.transform.position = transform.position;
                // After the last enemy the handler unsubscribes itself, so later ticks do nothing
                // until the next matching wave subscribes it again.
                if (actualWaveSetup.index >= actualWaveSetup.timeToSpawn.Count)
                {
                    WaveManager.Instance.newSecondPast -= Instance_newSecondPast;
                    if (onAllEnemySpawned != null)
                    {
                        onAllEnemySpawned();
                    }
                }
            }
        }

        void Instance_onWaveStart(int waveStartingNumber)
        {
            actualWave = waveStartingNumber;
            //Check spawner list number
            if (indexSpawner < waveNumber.Count && waveNumber[indexSpawner] == actualWave)
            {
                //Set up actualWaveSetup
                actualWaveSetup = waveSpawner[indexSpawner];
                // The cursor is reset here because WaveSetup.index is not serialized and may still
                // hold a value from an earlier use.
                actualWaveSetup.index = 0;
                indexSpawner++;
                WaveManager.Instance.newSecondPast += Instance_newSecondPast;
            }
            else
            {
                // No setup for this wave, so this spawner reports itself done immediately.
                if (onAllEnemySpawned != null)
                {
                    onAllEnemySpawned();
                }
            }
        }

        void Instance_onWaveOver(int nextWaveNumber)
        {
        }

        private void OnDestroy()
        {
            list.Remove(this);
        }
    }
}
