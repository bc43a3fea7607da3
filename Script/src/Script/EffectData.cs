/*
 * Holds one effect's settings; cast type defaults to Attack and rotation to on.
 */
using UnityEngine;

namespace Script
{
    public class EffectData
    {
        public DummyType m_DummyType;
        public GameObject m_EffectPrefab;
        public bool m_IsAttach;
        public CastType m_CastType = CastType.Attack;
        public string m_AnimationName = string.Empty;
        public bool m_IsRot = true;
    }
}
