/*
 * Holds the purchase count, filled from server JSON by SetData.
 */
using UnityEngine;

public class PaymentInfo
{
    public int total_count;

    public void SetData(fastJSON.JsonData data)
    {
        data.FillObject(this);
    }
}
