/*
 * Loads the LaunchPage scene additively on start, keeping this scene loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class EmptySceneManager : MonoBehaviour
{
    void Start()
    {
        SceneManager.LoadSceneAsync("LaunchPage",LoadSceneMode.Additive);
    }

    void Update()
    {
    }
}
