/*
 * Shows a health bar for one enemy on a UI canvas. SetHealthBar supplies the camera, canvas and
 * enemy transforms, OnEnemyHit fills and reveals the bar, and ProcessUpdate hides it again once
 * m_duration seconds pass without a hit. While enabled, the bar listens to the gameplay camera so
 * every camera move re-projects it. OnEnemyMoved re-projects it only while it is visible.
 * OnEnemyDied hides the bar if it is shown and hands this object to PoolBoss.Despawn.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyHealthBar : MonoBehaviour
{
    #region Inspector Properties

    [SerializeField] private RectTransform m_rectTransform;

    [SerializeField] private GameObject m_healthBar;

    [SerializeField] private Image m_fillImage;

    [Header("Positioning")]
    [SerializeField] private float m_positionOffsetY;

    [SerializeField] private float m_duration = 1.0f;

    [Tooltip("Multiplies distance between enemy and the player by this amount to properly adjust the y position of the bar")]
    [SerializeField] private float m_positionDistanceMultiplierY = 1.0f;

    [SerializeField] private float m_scaleMultiplier = 1.0f;

    #endregion

    #region Private Variables

    private Camera m_mainCamera;

    private RectTransform m_targetCanvas;

    private Transform m_enemyTransform;

    private Transform m_enemyTargetTransform;

    /// <summary>
    /// True from a hit until the display timeout; gates OnEnemyMoved and the timer in
    /// ProcessUpdate.
    /// </summary>
    private bool m_active;

    /// <summary>
    /// Seconds since the latest hit; each hit resets it, so the bar stays up m_duration seconds
    /// after the last one.
    /// </summary>
    private float m_elapsedTime;

    #endregion

    private void OnEnable()
    {
        // Starts hidden on every enable, which also clears state left from an earlier use of this
        // object.
        m_healthBar.SetActive(false);
        m_active = false;
        m_elapsedTime = 0.0f;

        // Paired with RemoveListener in OnDisable. A camera change calls RepositionHealthBar even
        // while the bar is hidden, so SetHealthBar must have run first.
        GameManager.GameplayCamera.AddListener(RepositionHealthBar);
    }

    private void OnDisable()
    {
        m_healthBar.SetActive(false);
        m_active = false;

        GameManager.GameplayCamera.RemoveListener(RepositionHealthBar);
    }

    public void ProcessUpdate()
    {
        if (m_active)
        {
            // Called from outside rather than from Update, and reads Time.deltaTime instead of
            // taking a delta.
            m_elapsedTime += Time.deltaTime;

            if (m_elapsedTime >= m_duration)
            {
                m_healthBar.SetActive(false);

                m_elapsedTime = 0.0f;
                m_active = false;
            }
        }
    }

    public void SetHealthBar(Camera camera, Enemy enemy, RectTransform targetCanvas)
    {
        m_mainCamera = camera;
        m_targetCanvas = targetCanvas;
        m_enemyTransform = enemy.HeadTransform;
        m_enemyTargetTransform = enemy.TargetPosition;

        RepositionHealthBar();
    }

    public void OnEnemyMoved()
    {
        if (!m_active)
            return;

        RepositionHealthBar();
    }

    public void OnEnemyHit(float healthFill)
    {        
        RepositionHealthBar();

        // healthFill goes straight into Image.fillAmount, which Unity clamps to 0..1.
        m_fillImage.fillAmount = healthFill;

        m_healthBar.SetActive(true);
        m_elapsedTime = 0.0f;

        m_active = true;
    }

    public void OnEnemyDied()
    {
        if (!m_active)
        {
            PoolBoss.Despawn(transform);
        }
        else
        {
            m_healthBar.gameObject.SetActive(false);
            PoolBoss.Despawn(transform);
        }
    }

    private void RepositionHealthBar()
    {
        // Viewport coordinates run 0..1 across the screen, and the next line recentres them on the
        // canvas. For example, x 0.75 on a 1080-wide canvas gives 0.75*1080 - 540 = 270.
        Vector2 normalizedPosition = m_mainCamera.WorldToViewportPoint(m_enemyTransform.position);

        Vector2 localPosition = new Vector2(normalizedPosition.x * m_targetCanvas.sizeDelta.x - m_targetCanvas.sizeDelta.x * 0.5f,
                                            normalizedPosition.y * m_targetCanvas.sizeDelta.y - m_targetCanvas.sizeDelta.y * 0.5f);

        // The bar is raised and enlarged in inverse proportion to the z gap between head and
        // target. For example, a gap of 4 with a distance multiplier of 2 adds 0.5 to y, and a
        // scale multiplier of 1 gives scale 1.25.
        float heightDifference = Mathf.Abs(m_enemyTransform.position.z - m_enemyTargetTransform.position.z);
        float offset = m_positionDistanceMultiplierY / heightDifference;

        localPosition.y += m_positionOffsetY + offset;

        m_rectTransform.anchoredPosition = localPosition;

        float scale = 1.0f + (1.0f / heightDifference) * m_scaleMultiplier;

        m_rectTransform.localScale = new Vector3(scale, scale, scale);
    }
}
