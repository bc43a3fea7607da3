/*
 * Builds actor models from a resource ID, naming the instance "model", hiding its "Indicate"
 * child, parenting it and resetting its local rotation. The component records the ID, so
 * DetachCostume can rebuild the model from it. The synchronous variant returns the component,
 * while the async variant hands the GameObject to a callback.
 */
using UnityEngine;

/// <summary>
/// 복장 입고, 벗고, 색상변경, 예외처리 - 데이터 준비
/// </summary>
public class CViewerModel : CActorModel
{
    string m_ViewerId;

    /// <summary>
    /// Returns null when the resource cannot be created, so callers must check before use. The
    /// instance is created at the origin and only then parented.
    /// </summary>
    public static CViewerModel CreateActorModel(string id, GameObject parent = null)
    {
        GameObject go = ResourceDB.CreateInstance(id, Vector3.zero, Quaternion.identity, null);

        if (go == null)
        {
            A2X.Log("Can't find resoure : " + id);
            return null;
        }

        go.name = "model";

		Transform indicator = go.transform.FindChild ("Indicate");

		if (indicator != null) 
		{
			indicator.gameObject.SetActive (false);
		}

        if (parent != null)
            go.transform.parent = parent.transform;

        go.transform.localRotation = Quaternion.identity;

        CViewerModel actorModel = go.AddComponent<CViewerModel>();
        actorModel.m_Dummys.FindDummysInObject(actorModel.transform);
        actorModel.m_ViewerId = id;
        return actorModel;
    }
    

    /// <summary>
    /// On failure the callback receives null. On success it receives the GameObject rather than the
    /// CViewerModel component.
    /// </summary>
    public static void CreateActorModelAsync(string id, System.Action<GameObject> onAsyncLoad, GameObject parent = null)
    {
        ResourceDB.CreateInstanceAsync(id, (GameObject go) =>
        {
            if (go == null)
            {
                A2X.Log("Can't find resoure : " + id);
                onAsyncLoad(null);

                return;
            }

            go.name = "model";

            Transform indicator = go.transform.FindChild("Indicate");

            if (indicator != null)
            {
                indicator.gameObject.SetActive(false);
            }

            if (parent != null)
                go.transform.parent = parent.transform;

            go.transform.localRotation = Quaternion.identity;

            CViewerModel actorModel = go.AddComponent<CViewerModel>();
            actorModel.m_Dummys.FindDummysInObject(actorModel.transform);
            actorModel.m_ViewerId = id;

            onAsyncLoad(go);

        }, Vector3.zero, Quaternion.identity, true, null);
    }

    public override void DetachCostume(CFeature feature = null)
    {
        // The feature argument is ignored; the costume is removed by rebuilding the model from the
        // recorded ID.
        ChangeActorModel(m_ViewerId);
    }
}
