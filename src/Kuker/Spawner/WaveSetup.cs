/*
 * Data for one wave at one spawner: enemyToSpawn[i] spawns at second timeToSpawn[i], and index is
 * MobSpawner's runtime cursor into these parallel lists.
 */
using System.Collections.Generic;
using Com.GarteTro.Kuker.Enemies;
using UnityEngine;

namespace Com.GarteTro.Kuker.Spawner
{
    public class WaveSetup : MonoBehaviour 
    {
        [SerializeField]
        public List<Enemy> enemyToSpawn;

        [SerializeField]
        public List<int> timeToSpawn;

        [System.NonSerialized]
        public int index;
    }
}
