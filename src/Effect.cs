using UnityEngine;

/// <summary>
/// What a projectile does to an enemy it hits besides damage: a set of attributes (push, slow-down,
/// stun, freeze). The asset is shared by every projectile that carries it; each OnBeginProcess
/// starts fresh copies of the attributes on one enemy, and Attributes and IsFinished then describe
/// that application.
/// </summary>
[CreateAssetMenu(fileName = "Effect", menuName = "Survival Defender/Effects/Effect")]
public class Effect : ScriptableObject
{
    #region Inspector Properties

    [SerializeField] private EffectAttributeBase[] m_attributes = new EffectAttributeBase[0];

    #endregion

    private EffectAttributeBase[] m_appliedAttributes = null;

    public void OnBeginProcess(Enemy enemy)
    {
        m_appliedAttributes = new EffectAttributeBase[m_attributes.Length];

        for (int i = 0; i < m_attributes.Length; ++i)
        {
            m_appliedAttributes[i] = Instantiate(m_attributes[i]);
            m_appliedAttributes[i].OnBeginProcess(enemy);
        }
    }

    /// <summary>
    /// The attributes started by the last OnBeginProcess.
    /// </summary>
    public EffectAttributeBase[] Attributes
    {
        get { return m_appliedAttributes; }
    }

    public bool IsFinished
    {
        get
        {
            EffectAttributeBase[] attributes = Attributes;
            for (int i = 0; i < attributes.Length; ++i)
            {
                if (attributes[i].IsFinished == false)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
