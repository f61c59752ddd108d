/*
 * Keeps a sorted, read-only list of server addresses and walks it from a random start, counting
 * tries so callers can tell when every address has been attempted. GetRandomIP returns the current
 * address, and MoveToNextIP advances with wraparound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Net;
using AstroLords.Net;

public class RandomIpFromURLLoader
{
    private int _currIPIndex = 0;
    private int _tryInd;

    public RandomIpFromURLLoader(IEnumerable<string> ips)
    {
        List<string> resolvedIps = new List<string>();

        foreach(string stringIp in ips)
        {
            resolvedIps.Add(stringIp);
        }

        // Sorting gives the same order for the same input, so only the start position varies
        // between loaders.
        resolvedIps.Sort();
        AddressList = new ReadonlyList<string>(resolvedIps);

        if (AddressList == null || AddressList.Count <= 0)
        {
            Debug.Log("RandomIpFromURLLoader has no adresses");
        }
        else
        {
            // Picks a random start index; for example, Next() = 17 with 5 addresses gives 2. With
            // an empty list the index stays at 0.
            _currIPIndex = new System.Random().Next() % AddressList.Count;
            _tryInd = 0;
        }
    }

    public ReadonlyList<string> AddressList { get; private set; }

    /// <summary>
    /// Resolves a URI's host through DNS into address strings. If the lookup throws, it logs the
    /// error and returns an empty list.
    /// </summary>
    private static IEnumerable<string> ResolveURIIPs(Uri uri)
    {
        string host = uri.Host;

        IPHostEntry entry = null;
        List<string> resultIp = new List<string>();
        try
        {
            entry = Dns.GetHostEntry(host);
            foreach (IPAddress ip in entry.AddressList)
            {
                resultIp.Add(ip.ToString());
            }
        }
        catch (Exception e)
        {
            entry = null;
            Debug.Log("Error connecting host " + e.Message);
            return resultIp;
        }

        if (entry == null || entry.AddressList.Length <= 0)
        {
            Debug.Log("Cant find any IP adress for host " + uri.Host);
        }
        return resultIp;
    }

    public string GetRandomIP()
    {
        return AddressList[_currIPIndex];
    }

    /// <summary>
    /// Advances one step with wraparound and reports whether the number of moves has reached the
    /// list size; with 3 addresses, the third call returns true.
    /// </summary>
    public bool MoveToNextIP()
    {
        _currIPIndex = (_currIPIndex + 1) % AddressList.Count;
        _tryInd++;
        return AllIPsTried;
    }

    public bool AllIPsTried
    {
        get
        {
            if (AddressList == null || AddressList == null)
            {
                return true;
            }

            return _tryInd >= AddressList.Count;
        }
    }
}
