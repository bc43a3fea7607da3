/*
 * Records when a touch last began, checking once per frame; the guide popup measures idle time
 * from LastTouchTime.
 */
using UnityEngine;
using System;

public class TouchMgr : MonoSingleton<TouchMgr> {

    public DateTime LastTouchTime = DateTime.Now;


    public void init()
    {
    }

	void Update () {
        for (int i=0; i < Input.touchCount; ++i)
        {
            if (Input.GetTouch(i).phase == TouchPhase.Began)
            {
                LastTouchTime = DateTime.Now;
                break;
            }
        }
	}
}
