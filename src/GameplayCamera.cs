/*
 * Raises a change event from LateUpdate whenever this object's position or rotation hash differs
 * from the one stored last time. Listeners register and unregister through AddListener and
 * RemoveListener.
 */
using UnityEngine;

public class GameplayCamera : MonoBehaviour
{
    private Transform m_transform;

    private int m_lastPosition;
    private int m_lastRotation;

    public delegate void OnCameraChanged();
    private event OnCameraChanged m_onCameraChanged;

    private void Awake()
    {
        m_transform = gameObject.transform;
    }

    private void LateUpdate()
    {
        // The stored hashes start at 0, so the first LateUpdate fires the event unless both hashes
        // are 0.
        int positionHash = m_transform.position.GetHashCode();
        int rotationHash = m_transform.rotation.GetHashCode();

        if (positionHash != m_lastPosition ||
            rotationHash != m_lastRotation)
        {
            m_lastPosition = positionHash;
            m_lastRotation = rotationHash;

            // The null check covers the case with no subscribers.
            if (m_onCameraChanged != null)
                m_onCameraChanged.Invoke();
        }
    }

    public void AddListener(OnCameraChanged onCameraChanged)
    {
        m_onCameraChanged += onCameraChanged;
    }

    public void RemoveListener(OnCameraChanged onCameraChanged)
    {
        m_onCameraChanged -= onCameraChanged;
    }
}
