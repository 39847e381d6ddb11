/*
 * Runs a coin-flip mini game. The first press of Space or StartFlippingCoin spins the coin over a
 * blurred background, and the second press flips it and locks input. FlipCoin decides the result:
 * a win adds a random food's score times the multiplier and raises the combo, while a loss resets
 * the combo and costs a life and a tenth of the score. Each outcome plays a chest-and-food
 * sequence that shows the new score and hearts, then unlocks input. Points buy better odds or a
 * higher multiplier, and scene loads fade to black first.
 */
using TMPro;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CoinFlip : MonoBehaviour
{
    public SpriteRenderer foodSpriteRenderer; // Ссылка на компонент SpriteRenderer для отображения текущей картинки еды
    /// <summary>
    /// Input gate. Start and the end of either chest sequence set it; the second press, ResetBools
    /// and GameOver clear it.
    /// </summary>
    public bool canRotate;
    /// <summary>
    /// Full length of the red flash in seconds: half is spent holding red and half fading back.
    /// </summary>
    private float colorTransitionDuration = 0.5f;

    private int currentCombo = 0;
    private int maxCombo = 0;

    public int score = 1000;
    public float spinDuration = 2f;
    public TextMeshProUGUI ScoreText;
    public TextMeshProUGUI ComboText;
    public int maxLives = 5;

    public Button IncreaseChanceButton;
    public Button IncreaseScoreButton;
    private Image increaseChanceButtonImage; // Изображение баттона увеличения шанса
    private Image increaseScoreButtonImage; // Изображение баттона увеличения бонусных очков

    private float goodChance = 0.5f; // Шанс на успех
    private int chanceUpgradeCost = 500; // Цена увеличения шанса

    private int bonusScore = 100; // Количество бонусных очков за успех
    private int scoreUpgradeCost = 500; // Цена увеличения бонусных очков
    public float scoreMultiplier = 1f; // Множитель очков

    public BlackFade blackFade;

    private Color originalButtonColor;

    public GameObject gameOverScreen;

    [System.Serializable]
    public class FoodReward
    {
        public Sprite foodSprite; // Картинка еды
        public int scoreValue; // Очки за эту еду
        public string foodName; // Название еды
    }

    public SpriteRenderer spr;
    public Sprite head;
    public Sprite tail;
    private bool isHeads;

    public Animator anim;
    public Animator chestAnim;
    public Animator chestTwoAnim;
    public Animator foodAnim;
    public Animator foodTwoAnim;
    public GameObject blurBackground;
    /// <summary>
    /// False means the next press starts the spin; true means the coin is already spinning and the
    /// next press flips it.
    /// </summary>
    private bool canRotateCoin = false;
    public FoodReward[] foodRewards; // Массив с вариациями еды
    private FoodReward currentFoodReward;

    public bool useLives;
    /// <summary>
    /// Decremented on every loss even when useLives is off; it only affects hearts and game over
    /// when useLives is set.
    /// </summary>
    private int lives;
    public GameObject[] heartObjects;

    void Start()
    {
        lives = maxLives;
        UpdateScoreText();
        blackFade.FadeFromBlack();
        // HideFade deactivates the fade object after one second, whether or not the alpha has
        // reached zero by then.
        Invoke("HideFade", 1f);

        if (useLives)
        {
            UpdateHearts();
            gameOverScreen.SetActive(false);
        }

        IncreaseChanceButton.onClick.AddListener(IncreaseGoodChance);
        IncreaseScoreButton.onClick.AddListener(IncreaseBonusScore);
        increaseChanceButtonImage = IncreaseChanceButton.GetComponent<Image>();
        increaseScoreButtonImage = IncreaseScoreButton.GetComponent<Image>();
        // Only the chance button's starting color is stored, and FlashButtonRed restores both
        // buttons to it.
        originalButtonColor = increaseChanceButtonImage.color;

        canRotate = true;
    }

    private void SelectRandomFood()
    {
        // Random.Range with int arguments excludes the upper bound, so indices run from 0 to
        // Length-1; foodRewards needs at least one entry.
        currentFoodReward = foodRewards[Random.Range(0, foodRewards.Length)];

        // Делаем отображение текущей еды
        if (spr != null && currentFoodReward.foodSprite != null)
        {
            spr.sprite = currentFoodReward.foodSprite;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space) && canRotate == true)
        {
            if(canRotateCoin == false)
            {
                anim.SetBool("Spin", true);
                blurBackground.SetActive(true);

                canRotateCoin = true;
            }
            else
            {
                AudioManager.instance.PlaySFX("CoinFlip");
                anim.SetBool("StartFlipping", true); //монетка переворачивается
                canRotateCoin = false;
                // After spinDuration seconds ResetBools clears both animator flags and keeps
                // canRotate false, so input stays locked until a chest sequence ends.
                Invoke("ResetBools", spinDuration);
                canRotate = false;
            }
        }
    }

    [ContextMenu("Flip Coin")]
    public void FlipCoin()
    {
        // Random.value lies between 0 and 1, so at goodChance 0.5 about half the flips win, and
        // each upgrade raises the odds.
        if (Random.value < goodChance)
        {
            currentCombo++;
            isHeads = true;

            FoodReward selectedFood = foodRewards[Random.Range(0, foodRewards.Length)];

            // Делаем отображение текущей еды
            if (foodSpriteRenderer != null && selectedFood.foodSprite != null)
            {
                foodSpriteRenderer.sprite = selectedFood.foodSprite;
            }

            // Example: a food worth 100 at multiplier 1.5 adds 150. The score changes here but
            // appears on screen only when the food is revealed.
            int multipliedScore = Mathf.RoundToInt(selectedFood.scoreValue * scoreMultiplier);
            score += multipliedScore;

            Debug.Log($"Орёл! Найдено: {selectedFood.foodName} (+{selectedFood.scoreValue} очков)");

            StartCoroutine(PlayAnimations());
            if (currentCombo > maxCombo)
            {
                maxCombo = currentCombo;
                Debug.Log($"Новый рекорд комбо: {maxCombo}!");
            }
        }
        else
        {
            isHeads = false;
            currentCombo = 0;
            lives--;

            // The loss is a tenth of the score rounded up, and the score cannot drop below zero:
            // 1000 loses 100 to leave 900, and 5 loses 1 to leave 4.
            int pointsLost = Mathf.CeilToInt(score * 0.1f);
            score = Mathf.Max(0, score - pointsLost);

            Debug.Log($"Решка! Потеряно {pointsLost} очков.");

            StartCoroutine(PlayBadAnimations());
        }
    }

    public void IncreaseGoodChance()
    {
        if (score >= chanceUpgradeCost)
        {
            score -= chanceUpgradeCost;
            // Each purchase costs a flat 500 points and adds 0.1, capped at 1, so starting from
            // 0.5 the cap is reached after about five purchases.
            goodChance = Mathf.Min(1, goodChance + 0.1f);
            Debug.Log($"Шанс увеличен! Текущий шанс: {goodChance * 100}%");
            UpdateScoreText();
        }
        else
        {
            Debug.Log("Недостаточно очков для увеличения шанса!");
            StartCoroutine(FlashButtonRed(increaseChanceButtonImage));
        }
    }

    public void IncreaseBonusScore()
    {
        if (score >= scoreUpgradeCost)
        {
            score -= scoreUpgradeCost;
            // The multiplier rises by 0.5 per 500-point purchase with no cap.
            scoreMultiplier += 0.5f;
            Debug.Log($"Множитель очков увеличен! Текущий множитель: x{scoreMultiplier:F1}");
            UpdateScoreText();
        }
        else
        {
            Debug.Log("Недостаточно очков для увеличения бонусных очков!");
            StartCoroutine(FlashButtonRed(increaseScoreButtonImage));
        }
    }

    private void UpdateScoreText()
    {
        ScoreText.text = $"Points: {score}";
        ComboText.text = $"Combo: {currentCombo}";
    }

    private void UpdateHearts()
    {
        for (int i = 0; i < heartObjects.Length; i++)
        {
            // Hearts whose index is below lives stay visible: with 3 lives, hearts 0 to 2 show and
            // the rest hide; zero or negative lives hide all of them.
            heartObjects[i].SetActive(i < lives);
        }
    }

    public int GetCurrentCombo()
    {
        return currentCombo;
    }

    public int GetMaxCombo()
    {
        return maxCombo;
    }

    public void SetCoinSprite()
    {
        if (spr != null)
        {
            // isHeads holds the outcome of the last FlipCoin call.
            spr.sprite = isHeads ? head : tail;
        }
    }

    private void ResetBools()
    {
        anim.SetBool("Spin", false);
        anim.SetBool("StartFlipping", false);
        canRotate = false;
        blurBackground.SetActive(false);
    }

    private IEnumerator PlayAnimations()
    {
        // The whole sequence waits spinDuration plus 5.25 seconds before input unlocks.
        yield return new WaitForSeconds(spinDuration);

        chestAnim.SetBool("OpenedChest", true); //Сундук открывается
        yield return new WaitForSeconds(0.75f);
        AudioManager.instance.PlaySFX("ChestOpen");
        yield return new WaitForSeconds(1.5f);

        foodAnim.SetBool("FoodApperar", true); //появляется еда
        // The score and heart changes made in FlipCoin become visible only at this point.
        UpdateScoreText();
        if (useLives)
        {
            UpdateHearts();
        }

        yield return new WaitForSeconds(2f);

        foodAnim.SetBool("FoodApperar", false);
        yield return new WaitForSeconds(1f);
        chestAnim.SetBool("OpenedChest", false);

        canRotate = true;
    }

    private IEnumerator PlayBadAnimations()
    {
        yield return new WaitForSeconds(spinDuration);

        chestTwoAnim.SetBool("OpenedChest", true); //Сундук открывается
        yield return new WaitForSeconds(0.75f);
        AudioManager.instance.PlaySFX("ChestOpen");
        yield return new WaitForSeconds(1.5f);

        foodTwoAnim.SetBool("FoodApperar", true); //появляется еда
        UpdateScoreText();
        if (useLives)
        {
            UpdateHearts();
        }
        yield return new WaitForSeconds(2f);

        foodTwoAnim.SetBool("FoodApperar", false);
        yield return new WaitForSeconds(1f);
        chestTwoAnim.SetBool("OpenedChest", false);

        canRotate = true;

        // Game over is checked only after the whole sequence, so GameOver clears the canRotate
        // that was set just above.
        if(useLives && lives <= 0)
        {
            GameOver();
        }
        StopCoroutine(PlayBadAnimations());
    }

    private IEnumerator FlashButtonRed(Image buttonImage)
    {
        buttonImage.color = Color.red;
        yield return new WaitForSeconds(colorTransitionDuration / 2);

        float elapsedTime = 0f;
        // startColor is the red assigned above, so the fade runs from red back to the stored
        // color.
        Color startColor = buttonImage.color;
        while (elapsedTime < colorTransitionDuration / 2)
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / (colorTransitionDuration / 2);
            // Color.Lerp clamps t to 1, so a last frame that overshoots cannot push past the
            // original color.
            buttonImage.color = Color.Lerp(startColor, originalButtonColor, t);
            yield return null;
        }

        // Sets the exact original color in case the last lerp step stopped short of it.
        buttonImage.color = originalButtonColor;
    }

    private void HideFade()
    {
        blackFade.gameObject.SetActive(false);
    }

    public void StartFlippingCoin()
    {
        if (canRotate == true)
        {
            if (canRotateCoin == false)
            {
                anim.SetBool("Spin", true);
                blurBackground.SetActive(true);

                canRotateCoin = true;
            }
            else
            {
                AudioManager.instance.PlaySFX("CoinFlip");
                anim.SetBool("StartFlipping", true); //монетка переворачивается
                canRotateCoin = false;
                Invoke("ResetBools", spinDuration);
                canRotate = false;
            }
        }
    }

    public void LoadScene(int index)
    {
        // The delay and the fade both run on scaled time, so timeScale is restored first; at 0 the
        // scene load would never come.
        ResumeGame();
        // Start's HideFade deactivated the fade object, so it is turned back on before fading.
        blackFade.gameObject.SetActive(true);
        blackFade.FadeToBlack();
        StartCoroutine(LoadSceneWithDelay(index));
    }

    private IEnumerator LoadSceneWithDelay(int index)
    {
        yield return new WaitForSeconds(1.5f);
        SceneManager.LoadScene(index);
    }

    public void PauseGame()
    {
        // Scaled time stopping also freezes the WaitForSeconds delays, the Invoke timers and the
        // fade's alpha steps.
        Time.timeScale = 0;
    }

    public void ResumeGame()
    {
        Time.timeScale = 1;
    }

    private void GameOver()
    {
        gameOverScreen.SetActive(true);
        canRotate = false;
    }

}
