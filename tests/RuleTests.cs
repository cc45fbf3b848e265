// The rules and branches that the jobs rest on.
using System;
using System.Linq;
using Com.GarteTro.Kuker.Enemies;
using Com.GarteTro.Kuker.Turrels;
using UnityEngine;
using Xunit;
using static Com.GarteTro.Tests.Play;

namespace Com.GarteTro.Tests
{
    public class RuleTests
    {
        static string Preview()
        {
            return string.Join(",", Engine.Live.Where(g => g.GetComponent<Turrel>() != null).Select(g => g.tag));
        }

        [Fact]
        public void TurretBuildingDeniesSwitchesAndCancels()
        {
            Load("Game");
            Player.soulsCount = 120;
            Assert.Contains("SFX_Player_Tower_Deny", Printed(() => Press("Turret2Input")));
            Assert.Equal("", Preview());
            Press("Turret1Input");
            Press("Turret3Input");
            Assert.Equal("Turret1", Preview());
            Hold("Horizontal", 1, 20);
            Hold("Vertical", 1, 20);
            Player.soulsCount = 500;
            Press("Turret2Input");
            Assert.Equal("Turret2", Preview());
            Assert.Equal(500, Player.soulsCount);
            Press("AttackInput");
            Frames(1);
            Assert.Equal("", Preview());
            Assert.Equal(0, Count("Slash"));
            Assert.Equal(500, Player.soulsCount);
        }

        [Fact]
        public void RepeatedSlowsKeepTheStrongestAndEndOnce()
        {
            Load("Game");
            Enemy enemy = Spawn(0, 8);
            for (int i = 0; i < 4; i++) enemy.GetSlowed(.3f, 1f);
            enemy.GetSlowed(.1f, 1f);
            Assert.Equal(.7f, Field<float>(enemy, "speedMultiplier"), 3);
            Func<int> slowHandlers = () => Field<Action>(enemy, "doAction").GetInvocationList().Count(d => d.Method.Name == "reduceSlow");
            Assert.Equal(1, slowHandlers());
            enemy.GetSlowed(.5f, 1f);
            Assert.Equal(.5f, Field<float>(enemy, "speedMultiplier"), 3);
            Frames(51);
            Assert.Equal(1f, Field<float>(enemy, "speedMultiplier"));
            Assert.Equal(0, slowHandlers());

            // A slow still ends after the enemy has stopped at the house.
            Enemy atHouse = Spawn(0, -10.3f);
            atHouse.GetSlowed(.5f, .4f);
            Frames(30);
            Assert.Equal("hitHouse", Field<Action>(atHouse, "doAction").Method.Name);
            Assert.Equal(1f, Field<float>(atHouse, "speedMultiplier"));
        }
    }
}
