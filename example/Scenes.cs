// The scenes, built in code where Unity would load scene files: what the editor would hold, with the
// values that this example chooses. The tests build the same scenes.
using System.Collections.Generic;
using System.Linq;
using Com.GarteTro.Kuker;
using Com.GarteTro.Kuker.Camera;
using Com.GarteTro.Kuker.Enemies;
using Com.GarteTro.Kuker.Hud;
using Com.GarteTro.Kuker.Manager;
using Com.GarteTro.Kuker.Map;
using Com.GarteTro.Kuker.Player;
using Com.GarteTro.Kuker.Spawner;
using Com.GarteTro.Kuker.Turrels;
using Com.GarteTro.SpriteBehavior;
using UnityEngine;
using UnityEngine.UI;

namespace Com.GarteTro.Example
{
    public static class Scenes
    {
        public static void Register()
        {
            // Only maps names to builders; Engine.Load runs a builder once the previous scene's
            // objects are killed. It indexes the dictionary directly, so "Game" and "End" used
            // below must match these keys or loading throws KeyNotFoundException.
            Engine.AddScene("Title", () => Menu("StartButton"));
            Engine.AddScene("Game", Game);
            Engine.AddScene("End", () => Menu("RestartButton"));
        }

        static void Menu(string buttonName)
        {
            // The button sits on an object named after it, which is how Program's
            // click=StartButton or click=RestartButton finds it with Find<Button>.
            Button button = Add<Button>(Make(buttonName));
            // LoadScene gets that button and the scene name "Game"; a misspelt field name makes
            // Engine.Set throw ArgumentException.
            Add<LoadScene>(Make("Menu"), "startButton", button, "gameSceneName", "Game");
        }

        static void Game()
        {
            // Prefabs
            GameObject enemy = Prefab("Enemy", "Enemy");
            Add<Animator>(enemy);
            Add<Enemy>(enemy, "speed", 2f, "damage", 1f, "attackSpeed", 1f, "life", 3f, "moneyDroped", 50);
            // EnemySprite is a child, so it counts as prefab with its root and is copied along
            // when an enemy is instantiated.
            Add<LookCamera>(Make("EnemySprite", parent: enemy));
            GameObject slash = Prefab("Slash", "PlayerHit", new Vector3(2, 1, 2));
            Add<MeshRenderer>(slash);
            Add<Slasher>(slash);
            // The box is 8 long and centred 4 along local z, so unturned at the origin it spans z
            // 0 to 8 and x -0.5 to 0.5: it reaches ahead of the bullet rather than around it.
            GameObject rayBullet = Prefab("RayBullet", "Bullet", new Vector3(1, 1, 8), new Vector3(0, 0, 4));
            Add<RayBullet>(rayBullet, "damage", 1f, "slowIntensity", .3f, "slowTime", 2f, "duration", .5f);
            GameObject snipBullet = Prefab("SnipBullet", "SnipBullet", new Vector3(.5f, .5f, .5f));
            Add<SnipBullet>(snipBullet, "damage", 2f, "speed", 10f, "rotationSpeed", 360f, "duration", 3f);
            GameObject counterSlash = Prefab("CounterSlash", "CounterSlash", new Vector3(2, 1, 2));
            Add<CounterSlash>(counterSlash);
            GameObject[] turrets = { Prefab("Turret1", "Turret1", new Vector3(1.5f, 1, 1.5f)),
                Prefab("Turret2", "Turret2", new Vector3(1.5f, 1, 1.5f)), Prefab("Turret3", "Turret3", new Vector3(1.5f, 1, 1.5f)) };
            foreach (GameObject turret in turrets) Add<SpriteRenderer>(turret);
            // Turret1 and Turret3 share Turrel1 and differ only in bullet prefab and fireRate (1
            // against 1.5); Turret2 uses Turrel2 with the counter-slash prefab.
            Add<Turrel1>(turrets[0], "bulletPrefab", rayBullet, "fireRate", 1f);
            Add<Turrel2>(turrets[1], "counterSlashPrefab", counterSlash);
            Add<Turrel1>(turrets[2], "bulletPrefab", snipBullet, "fireRate", 1.5f);
            GameObject line = Prefab("Line", "Untagged");

            // The arena
            GameObject player = Make("Player", "Player", size: new Vector3(1, 1, 1));
            // Make sets position before parent, and the stub's parent setter keeps local position,
            // so (0, 0, 1.5) is an offset from the player, 1.5 along its z.
            GameObject previewPosition = Make("PreviewPosition", position: new Vector3(0, 0, 1.5f), parent: player);
            // Prices and soulsCount share one unit: 250 covers any single price, or 100 + 150
            // exactly.
            Add<Player>(player, "maxSpeed", 8f, "turret1Prefab", turrets[0], "turret2Prefab", turrets[1],
                "turret3Prefab", turrets[2], "turret1Price", 100, "turret2Price", 150, "turret3Price", 200,
                "previewPosition", previewPosition.transform, "slashPrefab", slash, "slashCooldown", .5f, "soulsCount", 250);
            // Player half-size 0.5 plus spot half-size 1 gives 1.5, so contact is reported when
            // the centres differ by under 1.5 on x and on z; (-2, 0, 2) against (-3, 0, 3) differs
            // by 1 and 1.
            foreach (Vector3 spot in new[] { new Vector3(-3, 0, 3), new Vector3(3, 0, 3), new Vector3(0, 0, -4) })
                Add<TurretSpot>(Make("TurretSpot", "TurretSpot", spot, new Vector3(2, 1, 2)));
            Make("BorderLimit", "BorderLimit", new Vector3(0, 0, 20), new Vector3(40, 2, 1));
            Make("BorderLimit", "BorderLimit", new Vector3(0, 0, -18), new Vector3(40, 2, 1));
            Make("BorderLimit", "BorderLimit", new Vector3(-18, 0, 0), new Vector3(1, 2, 40));
            Make("BorderLimit", "BorderLimit", new Vector3(18, 0, 0), new Vector3(1, 2, 40));
            GameObject house = Make("House", "House", new Vector3(0, 0, -12), new Vector3(8, 2, 2));
            Add<House>(house, "life", 10f, "endSceneName", "End");
            // Add returns the Image, whose gameObject is LifeBar; HealthView joins it there, and
            // Program reads that Image's fillAmount by the name LifeBar.
            Add<HealthView>(Add<Image>(Make("LifeBar")).gameObject);
            GameObject clock = Make("Clock");
            // Text and Timer share the Clock object; timeText is the same Text that Program prints
            // by the name Clock.
            Timer timer = Add<Timer>(clock, "timeText", Add<Text>(clock), "timeScale", 1000f);
            GameObject nightLight = Make("NightLight");
            Add<Light>(nightLight);
            // Keys at 0, .5 and 1; the stub's Evaluate lerps between neighbours, so at .25 it
            // gives r .55, g .35, b .35.
            var night = new Gradient { colorKeys = new[] { new GradientColorKey(new Color(1, .6f, .3f), 0),
                new GradientColorKey(new Color(.1f, .1f, .4f), .5f), new GradientColorKey(new Color(1, 1, .9f), 1) } };
            Add<gradualLight>(nightLight, "lightColor", night, "lightRef", nightLight.transform, "timer", timer);
            GameObject camera = Make("Camera", "MainCamera");
            Add<UnityEngine.Camera>(camera);
            Add<LerpToTarget>(camera, "target", player.transform, "positionOffset", new Vector3(0, 10, -10));
            Add<LineSpawner>(Make("Lines"), "spawnPoint", house.transform, "numberOfLines", 8, "linePrefab", line);
            // Each state gives three sprites named for it, so Program's hud column, the distinct
            // names of Control1 to Control3, reads as one word while the three agree.
            Add<ControlDisplayer>(Make("Hud"), "controlsReferences", Enumerable.Range(1, 3).Select(i => Add<Image>(Make("Control" + i))).ToList(),
                "controlsDisplayDefault", Sprites("default"), "controlsDisplayOnT1Input", Sprites("T1"),
                "controlsDisplayOnT2Input", Sprites("T2"), "controlsDisplayOnT3Input", Sprites("T3"),
                "controlsDisplayOnTurretOptions", Sprites("options"));

            // The spawners come before the wave manager, whose Start raises wave 1.
            Spawner("SpawnerLeft", new Vector3(-6, 0, 14), enemy, new[] { 1, 2, 3 }, new[] { 1, 3 }, new[] { 1, 2 }, new[] { 1 });
            // Wave lists and seconds arrays come in equal numbers here: three each on the left,
            // two on the right.
            Spawner("SpawnerRight", new Vector3(6, 0, 14), enemy, new[] { 1, 3 }, new[] { 2 }, new[] { 1, 2 });
            Add<WaveManager>(Make("WaveManager"), "_EnemiesTarget", house.transform, "numberOfWaves", 3, "timeBetweenWaves", 3f);
        }

        /// <summary>A spawner with one WaveSetup a wave, each listing the seconds its enemies come at.</summary>
        static void Spawner(string name, Vector3 position, GameObject enemy, int[] waves, params int[][] seconds)
        {
            GameObject spawner = Make(name, position: position);
            // One child WaveSetup per seconds array; enemyToSpawn repeats the prefab's Enemy once
            // per entry, so {1, 3} gives two entries and timeToSpawn [1, 3].
            List<WaveSetup> setups = seconds.Select(s => Add<WaveSetup>(Make(name + "Wave", parent: spawner),
                "enemyToSpawn", s.Select(_ => enemy.GetComponent<Enemy>()).ToList(), "timeToSpawn", s.ToList())).ToList();
            Add<MobSpawner>(spawner, "waveSpawner", setups, "waveNumber", waves.ToList());
        }

        static List<Sprite> Sprites(string state)
        {
            return Enumerable.Range(1, 3).Select(i => new Sprite { name = state }).ToList();
        }

        static GameObject Prefab(string name, string tag, Vector3? size = null, Vector3 center = default(Vector3))
        {
            // Only the root is marked; its children count as prefab because Engine.IsPrefab walks
            // up to the root.
            return Engine.Prefab(Make(name, tag, size: size, center: center));
        }

        static GameObject Make(string name, string tag = "Untagged", Vector3 position = default(Vector3),
            Vector3? size = null, Vector3 center = default(Vector3), GameObject parent = null)
        {
            var gameObject = new GameObject(name) { tag = tag };
            gameObject.transform.position = position;
            if (parent != null) gameObject.transform.parent = parent.transform;
            // A BoxCollider only when a size is given; center defaults to zero, so the box sits on
            // the object's position.
            if (size.HasValue) Add<BoxCollider>(gameObject, "size", size.Value, "center", center);
            return gameObject;
        }

        /// <summary>Adds the component, or takes the one a RequireComponent added, and sets its fields by name.</summary>
        static T Add<T>(GameObject gameObject, params object[] fields) where T : Component
        {
            // AddComponent also adds types named by RequireComponent, so T may already exist;
            // fetching it first avoids a second one.
            T component = gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();
            // Fields come as name, value pairs; an odd count ends in IndexOutOfRangeException at
            // fields[i + 1].
            for (int i = 0; i < fields.Length; i += 2) Engine.Set(component, (string)fields[i], fields[i + 1]);
            return component;
        }
    }
}
