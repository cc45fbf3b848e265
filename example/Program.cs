// The start. Unity would load the scenes and run the frames; here this program does that part on the
// stand-in engine (stubs/): it registers the scenes of Scenes.cs, loads "Title", and plays the input
// script read from standard input, one step a line, printing one screen line after each step:
//   <frames> [Axis=value ...] [ButtonName ...] [click=ObjectName]   # comment
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Com.GarteTro.Kuker.Enemies;
using Com.GarteTro.Kuker.Turrels;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Com.GarteTro.Example
{
    static class Program
    {
        const float FrameTime = 0.02f;

        static void Main()
        {
            Scenes.Register();
            SceneManager.LoadScene("Title");
            Engine.Step(FrameTime);
            Console.WriteLine(Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                Engine.axes.Clear();
                var buttons = new List<string>();
                foreach (string word in words.Skip(1))
                {
                    string[] pair = word.Split('=');
                    if (pair[0] == "click")
                        Find<Button>(pair[1]).onClick.Invoke();
                    else if (pair.Length == 2)
                        Engine.axes[pair[0]] = float.Parse(pair[1], CultureInfo.InvariantCulture);
                    else
                        buttons.Add(word);
                }
                for (int frame = 0; frame < int.Parse(words[0]); frame++)
                {
                    if (frame == 0) Engine.pressed.UnionWith(buttons);
                    Engine.Step(FrameTime);
                }
                Console.WriteLine(Screen());
            }
        }

        static T Find<T>(string name)
        {
            return Engine.Live.Where(g => g.name == name).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
        }

        static string Screen()
        {
            if (Engine.scene != "Game") return "[" + Engine.scene + "]";
            Transform player = Kuker.Player.Player.Instance.transform;
            return string.Format(CultureInfo.InvariantCulture,
                "[Game] {0} life={1:F2} souls={2} player={3} enemies={4} turrets={5} hud={6}",
                Find<Text>("Clock").text, Find<Image>("LifeBar").fillAmount, Kuker.Player.Player.Instance.soulsCount,
                player.position, Enemy.list.Count,
                string.Join(",", Engine.Live.Select(g => g.GetComponent<Turrel>()).Where(t => t != null && t.enabled).Select(t => t.name)),
                string.Join(",", Enumerable.Range(1, 3).Select(i => Find<Image>("Control" + i).sprite.name).Distinct()));
        }
    }
}
