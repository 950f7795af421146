// Stand-in for the ad and analytics SDK: an ad is always cached and always plays to its end; records are printed.
using System;
using Framework;
using UnityEngine;

public class AdvertisementHelper : MonoSingleton<AdvertisementHelper>
{
    public bool isCache = true;
    public Action successRewardCallBack;
    public Action failRewardCallBack;

    public void OnSendRewardAdvertisement(string id)
    {
        Debug.Log("ad: reward " + id + " played");
        if (successRewardCallBack != null)
        {
            successRewardCallBack();
        }
    }

    public void OnSendRecord(string name)
    {
        Debug.Log("record: " + name);
    }

    public void DeathDeal(bool success)
    {
        Debug.Log("deathDeal: " + success);
    }
}
