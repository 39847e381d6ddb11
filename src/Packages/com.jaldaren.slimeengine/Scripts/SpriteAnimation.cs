/*
 * Cycles a SpriteRenderer through an array of sprites at a fixed frame rate. Each time a frame is
 * shown onAnimStart fires; when the last frame has been shown the index wraps to zero, and a
 * non-looping animation fires onAnimEnd and disables itself so Update stops.
 */
using UnityEngine;

namespace SlimeEngine.Components
{
    [AddComponentMenu("SlimeEngine/Components/SpriteAnimation")]
    public class SpriteAnimation : MonoBehaviour
    {
        [SerializeField]
        private float framesPerSecond = 10;
        [SerializeField]
        private bool loop = true;
        [SerializeField]
        private Sprite[] sprites;

        [SerializeField]
        private UnityEngine.Events.UnityEvent onAnimStart;
        [SerializeField]
        private UnityEngine.Events.UnityEvent onAnimEnd;


        private SpriteRenderer spriteRenderer;
        private int currentFrame;
        private float timeSinceLastFrame;
        private float frameDuration;

        void Start()
        {
            currentFrame = 0;
            // At 10 frames per second a frame lasts 0.1 s; at 0 the division gives infinity, so no
            // frame ever advances.
            frameDuration = 1 / framesPerSecond;
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        void Update()
        {
            timeSinceLastFrame += Time.deltaTime;
            if (timeSinceLastFrame > frameDuration)
            {
                onAnimStart.Invoke();
                // Resetting to zero drops any overshoot, so frame timing follows the frame rate of
                // the game loop.
                timeSinceLastFrame = 0;
                spriteRenderer.sprite = sprites[currentFrame];

                if (++currentFrame == sprites.Length)
                {
                    currentFrame = 0;

                    if (!loop)
                    {
                        onAnimEnd.Invoke();
                        enabled = false;
                    }
                }
            }
        }
    }
}
