/*
 * Main menu controller: fades in on start and hides the fade after a second, fades out before
 * loading a scene by build index after 1.5 seconds, and quits the application on request.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    public BlackFade blackFade;

    void Start()
    {
        blackFade.FadeFromBlack();
        Invoke("HideFade", 1f);
    }

    public void LoadScene(int index)
    {
        blackFade.gameObject.SetActive(true);
        blackFade.FadeToBlack();
        StartCoroutine(LoadSceneWithDelay(index));
    }

    private IEnumerator LoadSceneWithDelay(int index)
    {
        yield return new WaitForSeconds(1.5f);
        SceneManager.LoadScene(index);
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    private void HideFade()
    {
        blackFade.gameObject.SetActive(false);
    }
}
