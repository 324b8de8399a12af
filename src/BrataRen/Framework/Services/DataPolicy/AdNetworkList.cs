/*
 * The ad networks the build ships with (Resources "NetworkList"). The consent dialog is shown again
 * when the list differs from the one the player last answered for, so two lists are equal by value.
 */
using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.DataPolicy
{
    [Serializable]
    public class AdNetworkList
    {
        public List<string> networks = new List<string>();

        public override bool Equals(object obj)
        {
            var other = obj as AdNetworkList;
            if (other == null)
            {
                return false;
            }

            var mine = networks ?? new List<string>();
            var theirs = other.networks ?? new List<string>();
            return mine.Count == theirs.Count && new HashSet<string>(mine).SetEquals(theirs);
        }

        public override int GetHashCode()
        {
            int hash = 0;
            if (networks != null)
            {
                foreach (var network in networks)
                {
                    hash ^= network == null ? 0 : network.GetHashCode();
                }
            }
            return hash;
        }
    }
}
