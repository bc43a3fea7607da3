/*
 * Keeps one screen-space arrow marker per actor and moves it to that actor's head position every
 * frame. SetMark creates the shared parent and loads the prefab on first use. It then picks a
 * mark: the one already tied to the target, else a recycled one, else a new child. Whichever path
 * it takes, it activates the mark and calls SetTarget, which starts the follow coroutine.
 */
using UnityEngine;
using System.Collections;

public class ArrowMark : RecycleUI<CActor, ArrowMark>
{
    private static GameObject ms_Prefab;
    private CActor m_Target;

    public static ArrowMark SetMark( CActor target )
    {
        if ( HasParent<CActor, ArrowMark>.m_Parent == null )
        {
            HasParent<CActor, ArrowMark>.CreateParent( "ArrowMarks", 40 );
        }
        if ( ms_Prefab == null)
        {
            ms_Prefab = ResourceDB.GetResource( "Prefabs/In_Asset/UI/Dungeon/ArrowMark" );
        }
        ArrowMark mark = HasParent<CActor, ArrowMark>.Find( target );
        if ( mark != null )
        {
            // Activation must come before SetTarget, because StartCoroutine cannot start a
            // coroutine on an inactive object.
            mark.gameObject.SetActive( true );
            mark.SetTarget( target );
            return mark;
        }
        mark = Recycle( target );
        if ( mark == null)
        {
            mark = HasParent<CActor, ArrowMark>.CreateChild( ms_Prefab, target );
        }
        mark.gameObject.SetActive(true);
        mark.SetTarget(target);
        return mark;
    }

    public void SetTarget( CActor actor )
    {
        m_Target = actor;
        // Unity stops this coroutine whenever the object is deactivated, so every reuse path in
        // SetMark has to call SetTarget again after reactivating the mark.
        StartCoroutine( UpdateArrowMark() );
    }

    public void UpdatePosition()
    {
        // With no target the mark keeps its last position rather than moving.
        if ( m_Target == null )
            return;
        Vector3 pos = m_Target.GetHeadPosToScreen( 0 );
        this.transform.position = pos;
    }

    IEnumerator UpdateArrowMark()
    {
        while ( true )
        {
            UpdatePosition();

            // Waiting for the end of the frame lets the mark use the actor's position after that
            // frame's movement.
            yield return new WaitForEndOfFrame();
        }
    }
}
