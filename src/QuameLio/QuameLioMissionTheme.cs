using System;
using UnityEngine;

namespace QuameLio {
    /// <summary>
    /// Colour and icon that the debug mission list gives the missions of one pool.
    /// </summary>
    [Serializable]
    public class QuameLioMissionTheme {
        public Serializer.MissionPoolType theme;
        public Color activeColor;
        public Sprite icon;
    }
}
