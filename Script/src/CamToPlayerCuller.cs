/*
 * Makes scenery between the camera and the player semi-transparent. Init gives each renderer under
 * a root that lacks a BoxCollider a new, disabled one. CullUpdate does its work only on every 20th
 * call. On those calls it enables the added colliders and casts a ray from the screen centre
 * toward the player. It switches newly hit renderers to a half-alpha shader and restores the saved
 * shader on renderers no longer hit. It then disables the colliders again.
 */
using UnityEngine;
using System.Collections.Generic;

public class CamToPlayerCuller : MonoBehaviour {
    private List<BoxCollider> _Colliders = new List<BoxCollider>();

    private Dictionary<Renderer, Shader> _CullObjectShader = new Dictionary<Renderer, Shader>();

    private List<Renderer> _CullObject = new List<Renderer>();

    private List<Renderer> _CurrentFrameHitObject = new List<Renderer>();

    public void Init ( GameObject goRoot ) {
        _Colliders.Clear();


        List<Renderer> arrRender = new List<Renderer>();

        UI_Utill.GetComponentsRecursively< Renderer >(goRoot, arrRender);


        for ( int i = 0; i < arrRender.Count; ++i ) {
            var item = arrRender[i];

            // Renderers that already have a BoxCollider are skipped, so their colliders are never
            // toggled here.
            if ( item.gameObject.GetComponent< BoxCollider >() == null ) {
                var collider = item.gameObject.AddComponent< BoxCollider >();

                collider.enabled = false;
                _Colliders.Add(collider);
            }
        }
    }

    /// <summary>
    /// Static, so all instances share one counter: calls 1 to 19 return early and call 20 runs.
    /// </summary>
    static int tmp = 0;
    public void CullUpdate () {
        if ( _Colliders.Count == 0 ) {
            return;
        }

        ++tmp;

        if ( tmp % 20 != 0 ) {
            return;
        }

        for ( int i = 0; i < _Colliders.Count; ++i ) {
            var item = _Colliders[i];

            item.enabled = true;
        }

        // The ray stops short of the player: a 10-unit camera-to-player distance gives 8 units.
        var dis = ( PlayerHeros.Player.Position - Camera.main.transform.position ).magnitude * 0.8f;

        Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0.0f));

        var hits = Physics.RaycastAll(ray, dis);

        foreach ( var item in hits ) {
            var render = item.collider.GetComponent< Renderer >();

            if ( render ) {
                _CurrentFrameHitObject.Add(render);

                // The original shader is saved only on the first hit, so later hits never
                // overwrite it with the alpha shader.
                if ( _CullObject.Contains(render) == false ) {
                    _CullObject.Add(render);
                    _CullObjectShader.Add(render, render.material.shader);

                    render.material.shader = Shader.Find("Custom/AdjustableAlpha");

                    var color = render.material.color;

                    color.a = 0.5f;
                    render.material.color = color;
                }

                A2X.Log("hit : " + item.collider.gameObject.name);
            }
        }

        for ( int i = 0; i < _CullObject.Count; ++i ) {
            if ( _CurrentFrameHitObject.Contains(_CullObject[i]) == false ) {
                _CullObject[i].material.shader = _CullObjectShader[_CullObject[i]];
                _CullObjectShader.Remove(_CullObject[i]);
                _CullObject.Remove(_CullObject[i]);
                // Remove shifts later items down one slot, so the index steps back to recheck that
                // slot.
                --i;
            }
        }

        for ( int i = 0; i < _Colliders.Count; ++i ) {
            var item = _Colliders[i];

            item.enabled = false;
        }
        _CurrentFrameHitObject.Clear();     
    }
}
