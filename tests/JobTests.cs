// One test a job of shared/JOBS.md, through the Game scene as the example builds it.
using System;
using System.Linq;
using Com.GarteTro.Kuker;
using Com.GarteTro.Kuker.Enemies;
using Com.GarteTro.Kuker.Turrels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Com.GarteTro.Tests.Play;

namespace Com.GarteTro.Tests
{
    public class JobTests
    {
        [Fact]
        public void TitleButtonLoadsTheGame()
        {
            Load("Title");
            Find<Button>().onClick.Invoke();
            Frames(1);
            Assert.Equal("Game", Engine.scene);
        }

        [Fact]
        public void NightClockRunsFromEightToEight()
        {
            Load("Game");
            Timer timer = Find<Timer>();
            Assert.Equal(0f, timer.TimeRatio);
            Engine.Set(House.Instance, "life", 1000f);
            Frames(150);
            Assert.Equal("20:50", Find<Text>().text);
            Frames(2100);
            Assert.Equal("08:00", Find<Text>().text);
            Assert.InRange(timer.TimeRatio, .99f, 1f);
        }

        [Fact]
        public void NightLightFollowsTheClock()
        {
            Load("Game");
            Color dusk = Find<Light>().color;
            Frames(300);
            Color now = Find<Light>().color;
            Assert.NotEqual(dusk, now);
            Assert.Equal(Field<Gradient>(Find<gradualLight>(), "lightColor").Evaluate(Find<Timer>().TimeRatio), now);
        }

        [Fact]
        public void CameraFollowsThePlayer()
        {
            Load("Game");
            Transform camera = Find<Kuker.Camera.LerpToTarget>().transform;
            Assert.Equal(new Vector3(0, 10, -10), camera.position);
            Hold("Horizontal", 1, 20);
            Assert.InRange(camera.position.x, .1f, Player.transform.position.x - .1f);
            Frames(200);
            Assert.InRange(Vector3.Distance(camera.position, Player.transform.position + new Vector3(0, 10, -10)), 0f, .02f);
        }

        [Fact]
        public void SpritesFaceTheCamera()
        {
            Load("Game");
            Transform sprite = Spawn(5, 0).gameObject.GetComponentsInChildren<SpriteBehavior.LookCamera>()[0].transform;
            Frames(10);
            Vector3 toCamera = (Camera.main.transform.position - sprite.position).normalized;
            Assert.InRange(Vector3.Distance(sprite.forward, toCamera), 0f, 1e-3f);
        }

        [Fact]
        public void PlayerMovesAndBordersPushItBack()
        {
            Load("Game");
            Hold("Horizontal", 1, 20);
            Assert.Equal(3.2f, Player.transform.position.x, 3);
            Engine.axes["Vertical"] = 1;
            for (int i = 0; i < 10; i++) Engine.Step(.04f);
            Assert.Equal(3.2f, Player.transform.position.z, 3);
            Hold("Horizontal", 1, 150);
            Assert.InRange(Player.transform.position.x, 14f, 17f);
        }

        [Fact]
        public void SlashHurtsSlowsFadesAndWaitsForItsCooldown()
        {
            Load("Game");
            Hold("Horizontal", 1, 5);
            Enemy enemy = Spawn(2.8f, 0);
            Press("AttackInput");
            Press("AttackInput");
            Assert.Equal(1, Count("Slash"));
            GameObject slash = Engine.Live.First(g => g.name == "Slash");
            Assert.Equal(Player.transform.position.x + 2, slash.transform.position.x, 3);
            Assert.Equal(.2f, slash.GetComponent<MeshRenderer>().material.color.a);
            Assert.Equal(1f, Field<float>(enemy, "life"), 3);
            Assert.Equal(.8f, Field<float>(enemy, "speedMultiplier"), 3);
            Frames(9);
            Assert.Equal(1, Count("Slash"));
            Frames(1);
            Assert.Equal(0, Count("Slash"));
        }

        [Fact]
        public void TurretIsBuiltWithSoulsOnASpot()
        {
            Load("Game");
            Press("Turret1Input");
            GameObject preview = Engine.Live.First(g => g.CompareTag("Turret1"));
            Assert.Equal(.3f, preview.GetComponent<SpriteRenderer>().color.a, 3);
            Assert.False(preview.GetComponent<BoxCollider>().enabled);
            Assert.False(preview.GetComponent<Turrel>().enabled);
            Hold("Horizontal", 1, 20);
            Hold("Vertical", 1, 20);
            GameObject spot = Engine.Live.First(g => g.GetComponent<TurretSpot>() != null && g.transform.position.x == 3);
            Assert.Equal(spot.transform.position, preview.transform.position);
            Press("Turret1Input");
            Frames(1);
            Turrel turret = Find<Turrel>();
            Assert.True(turret.enabled);
            Assert.Equal(spot.transform.position, turret.transform.position);
            Assert.Equal(150, Player.soulsCount);
            Assert.False(spot.activeSelf);
            Assert.Equal(1, Engine.Live.Count(g => g.CompareTag("Turret1")));
        }

        [Fact]
        public void HudShowsTheControlsOfTheTurretInput()
        {
            Load("Game");
            Func<string> hud = () => string.Join(",", Enumerable.Range(1, 3).Select(i => Engine.Live.First(g => g.name == "Control" + i).GetComponent<Image>().sprite.name));
            Assert.Equal("default,default,default", hud());
            foreach (string turret in new[] { "T1", "T2", "T3" })
            {
                Press("Turret" + turret[1] + "Input");
                Assert.Equal(turret + "," + turret + "," + turret, hud());
            }
            Press("AttackInput");
            Assert.Equal("default,default,default", hud());
            Build<Turrel>("Turret1Input");
            Assert.Equal("default,default,default", hud());
        }

        [Fact]
        public void TurretsBoostThePlayerInRangeAndFallAtNoLife()
        {
            Load("Game");
            Turrel2 turret = Build<Turrel2>("Turret2Input");
            Assert.Equal(1.2f, Player.effectAtkValue, 3);
            Enemy enemy = Spawn(3.2f, 6);
            Hold("Vertical", 1, 1);
            Press("AttackInput");
            Frames(1);
            Assert.Equal(.6f, Field<float>(enemy, "life"), 3);
            Hold("Horizontal", -1, 40);
            Assert.Equal(1f, Player.effectAtkValue);
            turret.LoseLife(12);
            Frames(1);
            Assert.True(turret == null);
            Assert.Equal(1, Engine.Live.Count(g => g.GetComponent<TurretSpot>() != null && g.transform.position.x == 3));

            // Two slowing turrets: the one out of range leaves the boost of the one in range, which
            // ends when it falls.
            Player.soulsCount = 1000;
            Press("Turret1Input");
            Press("Turret1Input");
            Turrel1 near = Find<Turrel1>(t => t.enabled);
            Hold("Horizontal", 1, 40);
            Press("Turret3Input");
            Press("Turret3Input");
            Hold("Horizontal", -1, 40);
            Assert.Equal(1.2f, Player.effectSlowValue, 3);
            near.LoseLife(12);
            Frames(2);
            Assert.Equal(1f, Player.effectSlowValue);
        }

        [Fact]
        public void RayTurretFiresBulletsThatHurtSlowAndVanish()
        {
            Load("Game");
            Build<Turrel1>("Turret1Input");
            Assert.Equal(1.2f, Player.effectSlowValue, 3);
            Enemy enemy = Spawn(3, 9);
            Frames(50);
            Assert.Equal(1, Count("RayBullet"));
            Assert.Equal(2f, Field<float>(enemy, "life"), 3);
            Assert.Equal(.7f, Field<float>(enemy, "speedMultiplier"), 3);
            Frames(25);
            Assert.Equal(0, Count("RayBullet"));
        }

        [Fact]
        public void SnipTurretHomesOnTheNearestEnemyAndIsUsedUp()
        {
            Load("Game");
            Build<Turrel1>("Turret3Input");
            Enemy far = Spawn(-8, 6), near = Spawn(8, 4);
            for (int frame = 0; frame < 200 && Field<float>(near, "life") == 3; frame++) Frames(1);
            Assert.Equal(1f, Field<float>(near, "life"), 3);
            Assert.Equal(3f, Field<float>(far, "life"));
            Frames(1);
            Assert.Equal(0, Count("SnipBullet"));
        }

        [Fact]
        public void TankTurretStrikesBackAndTheEnemyWalksOnWhenItFalls()
        {
            Load("Game");
            Turrel2 turret = Build<Turrel2>("Turret2Input");
            Enemy enemy = Spawn(3, 6);
            Frames(150);
            float stoppedAt = enemy.transform.position.z;
            Assert.Equal(10f, Field<float>(turret, "life"), 3);
            Assert.Equal(3 - 2 * .4f, Field<float>(enemy, "life"), 3);
            Frames(10);
            Assert.Equal(0, Count("CounterSlash"));
            Assert.Equal(stoppedAt, enemy.transform.position.z);
            turret.LoseLife(100);
            Frames(10);
            Assert.InRange(enemy.transform.position.z, stoppedAt - .5f, stoppedAt - .2f);
        }

        [Fact]
        public void WavesPlayTheirSpawnsAndEndAfterTheLastWave()
        {
            Load("Game");
            var waves = Kuker.Manager.WaveManager.Instance;
            var spawned = new System.Collections.Generic.List<string>();
            int completed = 0, second = 0;
            waves.onWavesCompleted += () => completed++;
            waves.newSecondPast += s => second = s;
            string printed = Printed(() =>
            {
                for (int frame = 0; frame < 2000 && completed == 0; frame++)
                {
                    Frames(1);
                    foreach (Enemy enemy in Enemy.list.ToList())
                    {
                        spawned.Add(waves.actualWave + ":" + second + (enemy.transform.position.x < 0 ? "L" : "R"));
                        enemy.LoseLife(100);
                    }
                }
                Frames(500);
            });
            Assert.Equal("1:1L 1:2R 1:3L 2:1L 2:2L 3:1L 3:1R 3:2R", string.Join(" ", spawned));
            Assert.Equal(1, completed);
            Assert.Equal(2, printed.Split("SFX_Wave_Start").Length - 1);
        }

        [Fact]
        public void EnemyWalksToTheHouseHitsItAndDiesForSouls()
        {
            Load("Game");
            Enemy enemy = Spawn(0, -6);
            Frames(100);
            Assert.InRange(enemy.transform.position.z, -10.6f, -9f);
            Frames(100);
            Assert.Equal(9f, Field<float>(House.Instance, "life"));
            Assert.Equal(-10.5f, enemy.transform.position.z, 1);
            enemy.LoseLife(3);
            Spawn(0, -17.2f);
            Frames(1);
            Assert.True(enemy == null);
            Assert.Equal(300, Player.soulsCount);

            // Walking across, the enemy faces its way, and a second of longer frames takes it as far.
            Enemy across = Spawn(-10, -12);
            for (int i = 0; i < 25; i++) Engine.Step(.04f);
            Assert.Equal(-7.96f, across.transform.position.x, 3);
            Assert.InRange(Vector3.Distance(across.transform.forward, new Vector3(0, 0, -1)), 0f, 1e-3f);
        }

        [Fact]
        public void HouseFallsToTheEndSceneWhoseButtonStartsAnotherGame()
        {
            Load("Game");
            House.Instance.LoseLife(10);
            Frames(1);
            Assert.Equal("End", Engine.scene);
            Frames(1);
            Find<Button>().onClick.Invoke();
            Frames(1);
            House.Instance.LoseLife(4);
            Assert.Equal(.6f, Find<Image>(i => i.name == "LifeBar").fillAmount, 3);
        }

        [Fact]
        public void LinesAreLaidOnAnArcFacingTheSpawnPoint()
        {
            Load("Game");
            Transform[] lines = Engine.Live.Where(g => g.name == "Line").Select(g => g.transform).ToArray();
            Vector3 house = House.Instance.transform.position;
            Assert.Equal(8, lines.Length);
            foreach (Transform line in lines)
            {
                Assert.Equal(20f, line.position.magnitude, 3);
                Assert.InRange(line.position.z, -20f, 0f);
                Assert.InRange(Vector3.Distance(line.forward, (house - line.position).normalized), 0f, 1e-3f);
            }
        }

        [Fact]
        public void SoundEventsAreStarted()
        {
            string printed = Printed(() =>
            {
                Load("Game");
                Press("Turret1Input");
                Press("AttackInput");
                Build<Turrel1>("Turret1Input").LoseLife(1);
                Press("Turret3Input");
            });
            foreach (string sound in new[] { "Towers/SFX_Wave_Start", "Player/SFX_Player_Tower_Select", "Player/SFX_Player_Tower_Unselect",
                "Towers/SFX_Tower_Laser_Spawn", "Towers/SFX_Tower_Laser_Hurt", "Player/SFX_Player_Tower_Deny" })
                Assert.Contains("FMOD start event:/SFX/" + sound, printed);
        }
    }
}
