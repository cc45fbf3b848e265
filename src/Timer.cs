/*
 * Advances an in-game clock from 20:00 to the 32-hour limit at timeScale game seconds per real
 * second, so at 5000 the 43200-second span lasts about 8.6 real seconds. It shows the clock as
 * hours and minutes and exposes progress as a 0 to 1 ratio.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Com.GarteTro.Kuker.Manager;

namespace Com.GarteTro {
public class Timer : MonoBehaviour
    {
        [SerializeField] protected Text timeText;
        private TimeSpan timeSpan;
        private float timeRatio;

        [SerializeField] protected float timeScale = 5000;
        protected float time = 72000; // in seconds 
        protected float initialTime = 3600 * 20; // in seconds (20h)
        protected float timeLimit = 3600 * 32; //in seconds (8h du mat)
        public float TimeRatio { get => timeRatio; private set => timeRatio = value; }

        // Update is called once per frame
        void Update()
        {
            if (time >= timeLimit)
            {
                return;
            }

            // Computed before time advances, so it trails the shown clock by one frame; at 93600
            // seconds it is 0.5.
            timeRatio = (time - initialTime) / (timeLimit - initialTime);
            time += Time.deltaTime * timeScale;
            // TimeSpan.Hours wraps past a full day, so 93600 seconds shows 02:00 and the limit
            // shows 08:00.
            timeSpan = TimeSpan.FromSeconds(time);
            string timeShort = string.Format("{0:D2}:{1:D2}", timeSpan.Hours, timeSpan.Minutes);
            timeText.text = timeShort;
        }
    }
}
