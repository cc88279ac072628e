/*
 * Each frame, resets the total and sums gold from every DestroyableContainer under this object,
 * logging it in debug mode.
 */
using UnityEngine;

public class CoinManager : MonoBehaviour
{
    public int totalCoinAmount;
    void Update()
    {
            totalCoinAmount = 0;

        DestroyableContainer[] dcs = GetComponentsInChildren<DestroyableContainer>();

        foreach (DestroyableContainer dc in dcs)
        {
            totalCoinAmount += dc.gold;
        }
        if (GameManager.Instance.Debug)
            Debug.Log(totalCoinAmount);
    }
}
