/*
 * Keeps a UI object at a target actor's head position in screen space by running a per-frame
 * coroutine on the UI's own MonoBehaviour. SetTarget stores both and starts following, and
 * StartFollow can be called again to restart after the UI is reactivated.
 */
using System.Collections;
using UnityEngine;
public class ActorFollowUI  {
    MonoBehaviour m_UI;
    CActor m_Target;

    Coroutine m_Coroutine;
    
    public void SetTarget(CActor actor, MonoBehaviour ui)
    {
        m_UI = ui;
        m_Target = actor;
        StartFollow();
    }

    public void StartFollow()
    {
        // Unity cannot start a coroutine on an inactive object, so following is skipped until the
        // UI is active; any running coroutine is stopped first so only one updates the position.
        if (m_UI == null || m_Target == null || !m_UI.gameObject.activeInHierarchy)
            return;

        if (m_Coroutine != null)
            m_UI.StopCoroutine(m_Coroutine);
        m_Coroutine = m_UI.StartCoroutine(FollowTargetActor());
    }


    protected IEnumerator FollowTargetActor()
    {
        if (m_Target != null)
        {
            while (true)
            {
                // Deactivating the UI ends the loop, and StartFollow must be called again to
                // resume.
                if (m_UI.gameObject.activeSelf == false)
                    break;
                if (m_Target == null)
                {
                    A2X.LogWarning("Follow하던 대상이 없어져서 UI를 삭제함");
                    MonoBehaviour.Destroy(m_UI.gameObject);
                    break;
                }
                // An exception from the head lookup destroys the UI object, as a null target does.
                try
                {
                    m_UI.transform.position = m_Target.GetHeadPosToScreen(0);
                }
                catch
                {
                    A2X.LogWarning("Follow하던 대상에서 에러가 감지되서 UI를 삭제함");
                    MonoBehaviour.Destroy(m_UI.gameObject);
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
