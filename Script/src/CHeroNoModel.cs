/*
 * Hero without a base object: Awake sets name, tag and Character layer; InitBaseObject does
 * nothing.
 */
using UnityEngine;

public class CHeroNoModel : CHero
{
    #region Virtual Method

    protected override void Awake()
    {
        base.Awake();
        name = "Hero";
        tag = "Hero";
        gameObject.layer = LayerMask.NameToLayer("Character");
    }

    public override void InitBaseObject()
    {
        // Empty
    }

    #endregion
}
