/*
 * Starting a skill camera first restores the camera through the previous instance, then adds a new
 * component to the skill object that saves the battle camera's pose and drives it each frame.
 */
using UnityEngine;

/// <summary>
/// During a team skill the battle camera follows the animated "camera" node of the skill object;
/// Destroy puts the camera back.
/// </summary>
public class SkillCameraSrcipt : MonoBehaviour
{
    public static SkillCameraSrcipt Instance;

    Transform m_Node;
    Transform m_Camera;
    Vector3 m_CameraPos;
    Quaternion m_CameraRot;

    public static void PlaySkillCameraAnimation(GameObject skillObject, TeamSkillInfo info)
    {
        // Without this, the new instance would save the old skill's camera pose as the one to
        // restore.
        if (Instance != null)
            Instance.Destroy();

        Instance = skillObject.AddComponent<SkillCameraSrcipt>();
        Instance.m_Node = skillObject.transform.Find("camera");

        GameObject battleCamera = PlayerControlManager.BattleCamera;
        if (battleCamera != null)
        {
            Instance.m_Camera = battleCamera.transform;
            Instance.m_CameraPos = Instance.m_Camera.position;
            Instance.m_CameraRot = Instance.m_Camera.rotation;
        }
    }

    void LateUpdate()
    {
        // With no "camera" child or no battle camera, the camera is left untouched.
        if (m_Node == null || m_Camera == null)
            return;

        m_Camera.position = m_Node.position;
        m_Camera.rotation = m_Node.rotation;
    }

    public void Destroy()
    {
        if (m_Camera != null)
        {
            m_Camera.position = m_CameraPos;
            m_Camera.rotation = m_CameraRot;
        }

        Object.Destroy(this);
    }
}
