/*
 * Picks a balancer for a source id by summing its characters modulo the address count, so equal
 * ids land on the same balancer. Config flags can skip the switch and report success instead.
 */
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using Assets.Scripts.Utilities;
using System;

public class SameBalancerJoiner
{
    public static void Join(string sourceId, Action<bool> onResponse, bool isMission = false)
    {
        if (ConfigGeneralVisualization.Instance.SameBalancerJoinerDisabled)
        {
            if (onResponse != null)
            {
                onResponse(true);
            }
            return;
        }

        if (ConfigGeneralVisualization.Instance.SameBalancerJoinerDisabledMissions && isMission)
        {
            if (onResponse != null)
            {
                onResponse(true);
            }
            return;
        }
        int hashSum = 0;
        for (int i = 0; i < sourceId.Length; i++)
        {
            hashSum += sourceId[i];
        }
        // For example, "ab" with three addresses gives 97 + 98 = 195, and 195 % 3 = 0, which
        // selects balancer 0.
        var balancerInd = hashSum % AppGlobalVariables.RandomIpLoader.AddressList.Count;
        ALNetwork.ChangeBalancer(balancerInd, onResponse);
    }
}
