/*
 * Keeps child particle sizes in proportion to this object's scale: Start records each system's
 * original startSize, and whenever localScale changes, SetScale rescales every system from those
 * originals by the average lossyScale.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleScaleController : MonoBehaviour {
    Vector3 m_Scale;
    Dictionary<ParticleSystem, float> m_Scales = new Dictionary<ParticleSystem, float>();
    void Start() {
        var particles = GetComponentsInChildren<ParticleSystem>();
        foreach (var particle in particles) {
            m_Scales.Add(particle , particle.startSize);
        }
        m_Scale = transform.localScale;
        if(m_Scale != Vector3.one) {
            SetScale((transform.lossyScale.x + transform.lossyScale.y + transform.lossyScale.z)/3);
        }
    }
    void Update() {
        if(m_Scale != transform.localScale) {
            // Only a change in this object's own localScale triggers this; lossyScale (2,1,3)
            // averages 2, turning a recorded 0.5 start size into 1.
            SetScale((transform.lossyScale.x + transform.lossyScale.y + transform.lossyScale.z)/3);
        }
    }
    public void SetScale(float scale) {
        foreach (var pair in m_Scales) {
            var particle = pair.Key;
            particle.startSize = pair.Value * scale;
        }
        m_Scale = transform.localScale;
    }
}
