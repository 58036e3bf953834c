/*
 * Returns true only when Unity reports a carrier data or local-area network route, and false
 * otherwise.
 */
using UnityEngine;

public class Utilities : MonoBehaviour {
    public static bool IsInternetAvailable () {
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork ||
            Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
            return true;
        }
        return false;
    }
}
