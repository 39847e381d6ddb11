/*
 * Fades a full-screen UI image to or from black by moving only its alpha each frame. FadeToBlack
 * and FadeFromBlack each set one direction flag and clear the other, so the most recent call wins.
 * Update clears the flag once the target alpha is reached. Awake publishes the last-awoken
 * component as instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlackFade : MonoBehaviour
{
    public static BlackFade instance;

    [SerializeField]
    private Image fadeScreen;

    public float fadeSpeed;

    private bool shouldFadeToBlack;
    private bool shouldFadeFromBlack;

    private void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (shouldFadeToBlack)
        {
            fadeScreen.color = new Color(fadeScreen.color.r, fadeScreen.color.g, fadeScreen.color.b, Mathf.MoveTowards(fadeScreen.color.a, 1f, fadeSpeed * Time.deltaTime));
            // Mathf.MoveTowards returns the target exactly once it is within one step, so this
            // equality check does become true and ends the fade.
            if (fadeScreen.color.a == 1f)
            {
                shouldFadeToBlack = false;
            }
        }
        if (shouldFadeFromBlack)
        {
            fadeScreen.color = new Color(fadeScreen.color.r, fadeScreen.color.g, fadeScreen.color.b, Mathf.MoveTowards(fadeScreen.color.a, 0f, fadeSpeed * Time.deltaTime));
            if (fadeScreen.color.a == 0f)
            {
                shouldFadeFromBlack = false;
            }
        }
    }

    public void FadeToBlack()
    {
        shouldFadeToBlack = true;
        shouldFadeFromBlack = false;
    }

    public void FadeFromBlack()
    {
        shouldFadeToBlack = false;
        shouldFadeFromBlack = true;
    }
}
