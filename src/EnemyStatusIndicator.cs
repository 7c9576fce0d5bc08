/*
 * Keeps a UI indicator over an enemy's head, using the same projection as the health bar. The
 * viewport position is recentred on the canvas, then raised and enlarged in inverse proportion to
 * the z gap between head and target. Unlike the health bar, it repositions every frame in Update
 * once SetIndicator has run, and it has no timeout.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyStatusIndicator : MonoBehaviour
{
    #region Inspector Properties

    [SerializeField] private RectTransform m_rectTransform;
    
    [Header("Positioning")]
    [SerializeField] private float m_positionOffsetY;

    [Tooltip("Multiplies distance between enemy and the player by this amount to properly adjust the y position of the bar")]
    [SerializeField] private float m_positionDistanceMultiplierY = 1.0f;

    [SerializeField] private float m_scaleMultiplier = 1.0f;

    #endregion

    #region Private Variables

    private Camera m_mainCamera;

    private RectTransform m_targetCanvas;

    private Transform m_enemyTransform;

    private Transform m_enemyTargetTransform;

    private bool m_active;

    #endregion

    private void OnEnable()
    {
        // Each enable clears m_active, so a reused indicator stays put until SetIndicator is
        // called again.
        m_active = false;
    }

    private void OnDisable()
    {
        m_active = false;
    }

    private void Update()
    {
        if (m_active)
        {
            RepositionIndicator();
        }
    }

    public void SetIndicator(Camera camera, Enemy enemy, RectTransform targetCanvas)
    {
        m_mainCamera = camera;
        m_targetCanvas = targetCanvas;
        m_enemyTransform = enemy.HeadTransform;
        m_enemyTargetTransform = enemy.TargetPosition;

        RepositionIndicator();

        // Activated only after the first placement, so Update waits until the references are set.
        m_active = true;
    }

    private void RepositionIndicator()
    {
        Vector2 normalizedPosition = m_mainCamera.WorldToViewportPoint(m_enemyTransform.position);

        Vector2 localPosition = new Vector2(normalizedPosition.x * m_targetCanvas.sizeDelta.x - m_targetCanvas.sizeDelta.x * 0.5f,
                                            normalizedPosition.y * m_targetCanvas.sizeDelta.y - m_targetCanvas.sizeDelta.y * 0.5f);

        float heightDifference = Mathf.Abs(m_enemyTransform.position.z - m_enemyTargetTransform.position.z);
        // For example, a z gap of 2 with a multiplier of 3 lifts the indicator by 1.5; a scale
        // multiplier of 1 then gives scale 1.5.
        float offset = m_positionDistanceMultiplierY / heightDifference;

        localPosition.y += m_positionOffsetY + offset;

        m_rectTransform.anchoredPosition = localPosition;

        float scale = 1.0f + (1.0f / heightDifference) * m_scaleMultiplier;

        m_rectTransform.localScale = new Vector3(scale, scale, scale);
    }
}
