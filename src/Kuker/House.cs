/*
 * Holds the house's life and publishes its remaining fraction through a static event. When life
 * runs out it destroys the house, and its OnDestroy then loads the end scene.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;

namespace Com.GarteTro.Kuker
{
    public delegate void HouseEventHandler(float ratioLifeBar);
    public class House : MonoBehaviour
    {
        [SerializeField] protected float life ;
        [SerializeField] protected string endSceneName;
        public float initialLife ;
        public float lifeRatio;
        public static House Instance;

        public static event HouseEventHandler OnLifeChange;
        public event Action onDestroy;

        private void Awake()
        {
            Instance = this;
            initialLife = life;
        }

        public void LoseLife(float lifeLost)
        {
            life -= lifeLost;
            // For example, an initial 100 and a loss of 25 give 0.75; once life is used up the
            // ratio is zero or below.
            lifeRatio = life / initialLife;
            Debug.Log("House's Life Left : " + life);
            if(life <= 0)
            {
                // Destroy takes effect at the end of the frame, so the life-change event below
                // still fires with the final ratio.
                Destroy(gameObject);
            }

            if (OnLifeChange != null)
            {
                OnLifeChange(lifeRatio);
            }
        }

        private void OnDestroy()
        {
            if (onDestroy != null)
            {
                onDestroy();
            }
            // The end scene loads only when life has reached zero or below; destruction while life
            // is still positive skips it.
            if (life <= 0)
            {
                SceneManager.LoadScene(endSceneName);
            }
        }

    }
}
