/*
 * Loads the scene named gameSceneName when the assigned start button is clicked; the click
 * listener is wired in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Com.GarteTro {
public class LoadScene : MonoBehaviour
    {
        [SerializeField] Button startButton;
        [SerializeField] string gameSceneName;

        // Start is called before the first frame update
        void Start()
        {
            startButton.onClick.AddListener(launchGame);
        }

        void launchGame()
        {
            SceneManager.LoadScene(gameSceneName);
        }

    }
}
