// Stand-in for the IGAWorks Android plugin (LiveOps pop-ups, Adbrix): prints what it is asked to show or log.
using UnityEngine;

namespace IgaworksUnityAOS
{
    public class IgaworksUnityPluginAOS : MonoBehaviour
    {
        public static class LiveOps
        {
            public static void showPopUp(string spaceKey) => Debug.Log("[LiveOps] popup " + spaceKey);
        }

        public static class Adbrix
        {
            public static void retention(string activityName) => Debug.Log("[Adbrix] retention " + activityName);
        }
    }
}
