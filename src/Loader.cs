/*
 * Starting scene: sets StaticVars.firstLoad and loads the scene at build index 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Loader : MonoBehaviour
{
    void Start()
    {
        StaticVars.firstLoad = true;
        SceneManager.LoadScene(1);
    }
}
