using UnityEngine;

namespace DCCore.Logic
{
    /// <summary>The battle's bottom menu: the play speed and auto play, kept for every battle.</summary>
    public class BottomMenuView : MonoBehaviour
    {
        public enum FastMode { x1, x2, x3 }

        public static FastMode fastMode;

        public static bool autoPlay;
    }
}
