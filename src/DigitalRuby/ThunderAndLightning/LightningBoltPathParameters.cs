using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
    /// <summary>
    /// Parameters for lightning bolts to follow a path with optional smoothing
    /// </summary>
    public class LightningBoltPathParameters : LightningBoltParameters
    {
        /// <summary>
        /// Smoothing factor, 0 for no smoothing
        /// </summary>
        public int SmoothingFactor;

        /// <summary>
        /// Path to trace
        /// </summary>
        public List<Vector3> Points { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public LightningBoltPathParameters()
        {
        }
    }
}
